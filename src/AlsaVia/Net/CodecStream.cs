/*
 * Wraps another stream so that bytes pass through a Compression2 codec in one direction only:
 * encoding streams accept writes and decoding streams serve reads. Writes feed the codec and then
 * drain its output to the base stream. Reads pull from the base stream in 48 KiB chunks, feed the
 * codec and hand back whatever it produces. Flush pushes pending encoded output with a Forward
 * step, and disposal emits one final Chained step before closing the base stream.
 */
using System;
using System.IO;

namespace AlsaVia.Net
{
	internal class CodecStream : CleanupStream
{
	private readonly Compression2.ICodec codec;
	
	private readonly Stream baseStream;
	
	private readonly bool isEncoding;
	
	/// <summary>
	/// Shared 49152-byte scratch buffer, used both to read input from the base stream and to
	/// collect codec output before writing it.
	/// </summary>
	private readonly byte[] workBuffer;
	
	/// <summary>
	/// Set on the first dispose of an encoding stream so the final codec step is emitted once.
	/// </summary>
	private bool finished;
	
	public CodecStream(Stream stream, bool encode, int level)
	{
		this.isEncoding = encode;
		
		this.workBuffer = new byte[49152];
		
		this.baseStream = stream;
		
		if (this.isEncoding)
		{
			this.codec = new Compression2.EncodingCodec(level);
		}
		else
		{
            this.codec = new Compression2.DecodingCodec();
		}
	}
	
	/// <summary>
	/// Uses level 6 when no level is given; the level only matters when encoding.
	/// </summary>
	public CodecStream(Stream stream, bool encode) : this(stream, encode, 6)
	{
	}

	public override bool CanRead
	{
		get
		{
			return !this.isEncoding;
		}
	}

	public override bool CanSeek
	{
		get
		{
			return false;
		}
	}

	public override bool CanWrite
	{
		get
		{
			return this.isEncoding;
		}
	}
	
	public override long Length
	{
		get
		{
			throw new NotSupportedException();
		}
	}
	
	public override long Position
	{
		get
		{
			throw new NotSupportedException();
		}

		set
		{
			throw new NotSupportedException();
		}
	}
	
	public override long Seek(long offset, SeekOrigin origin)
	{
		throw new NotSupportedException();
	}
	
	public override void SetLength(long value)
	{
		throw new NotSupportedException();
	}
	
	public override int Read(byte[] buffer, int offset, int count)
	{
		if (this.isEncoding)
		{
			throw new NotSupportedException() ;
		}

        // A zero-byte request returns at once without reading the base stream or touching the
        // codec.
        if (count == 0)
		{
			return 0 ;
		}

        // Loops until the codec yields output or the input ends; each pass acts on the codec state
        // at that moment.
        while (true)
		{
			int read;

            switch (this.codec.State)
            {
            case Compression2.CodecState.Middle:
			    // Middle means the codec holds output; if none is copied this time, the loop
			    // checks the state again.
			    read = this.codec.GetOutputSize(buffer, offset, count);
			    if (read > 0)
			    {
					return read ;
			    }
                break;
            case Compression2.CodecState.Start:
			    // Start means the codec needs more input, so a full chunk is read from the base
			    // stream; a zero-length read ends the stream with 0.
			    read = this.baseStream.Read(this.workBuffer, 0, this.workBuffer.Length);
			    if (read == 0)
			    {
					return 0 ;
			    }
                this.codec.TransformBlock(this.workBuffer, 0, read, Compression2.CodecMode.None);
                break;
            // End means the codec has finished, so the method returns 0 and decodes nothing more.
            case Compression2.CodecState.End:
                read = this.baseStream.Read(this.workBuffer, 0, this.workBuffer.Length);
                if (read > 0)
                {
                    read = this.baseStream.Read(this.workBuffer, 0, this.workBuffer.Length);
                }
				return 0 ;
            }
        }
	}
	
	public override void Write(byte[] buffer, int offset, int count)
	{
		if (!this.isEncoding)
		{
			throw new NotSupportedException() ;
		}

        // All of the caller's bytes go to the codec in one call and are then drained before Write
        // returns.
        this.codec.TransformBlock(buffer, offset, count, Compression2.CodecMode.None);
        
        this.WriteCodecOutput();
    }
	
	public override void Flush()
	{
		if (this.isEncoding)
		{
            // An empty Forward step asks the codec to emit what it has buffered so far.
            this.codec.TransformBlock(this.workBuffer, 0, 0, Compression2.CodecMode.Forward);
            
            this.WriteCodecOutput();
        }
	}

    private void WriteCodecOutput()
	{
        // Copies output out of the codec while it reports Middle, writing only chunks that hold
        // data.
        while (this.codec.State == Compression2.CodecState.Middle)
        {
            int produced = this.codec.GetOutputSize(this.workBuffer, 0, this.workBuffer.Length);
            if (produced > 0)
            {
                this.baseStream.Write(this.workBuffer, 0, produced);
            }
        }
    }
    
    protected override void OnDispose()
	{
		base.OnDispose();
		
		// Only encoding streams have trailing output to emit; the flag stops a second dispose from
		// emitting it again.
		if (!this.finished && this.isEncoding)
		{
			this.finished = true;
            this.codec.TransformBlock(this.workBuffer, 0, 0, Compression2.CodecMode.Chained);
            this.WriteCodecOutput();
		}
		
		// The base stream is closed whether encoding or decoding.
		this.baseStream.Close();
	}
}
}
