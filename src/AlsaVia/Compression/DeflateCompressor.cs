/*
 * Compresses a byte stream into deflate blocks through a push/pull cycle. SetInput hands over a
 * chunk with flush flags, Process is then called with fresh output space until State leaves
 * const_1, and Finish is allowed once State reaches const_2. Small unflushed chunks wait in
 * pendingBuffer until a whole block is available. PrepareBlock runs the match finder over pending
 * and new bytes and picks a stored, fixed-table or tree-described block by estimated bit cost.
 * Process then walks blockState through header bits, stored lengths or tree data and the body, and
 * EndBlock decides whether to request input, start another block, pad for a flush or finish.
 */
using System;
using AlsaVia.Compression;

namespace AlsaVia.Compression
{
	internal class DeflateCompressor : ICompressor
	{
		public const int DefaultCompressionLevel = 6;
		public const int MaxCompressionLevel = 9;
		public const int DefaultBlockSize = 49152;
		private const int MaxBits = 15;
		private const int MinHuffmanBlockSize = 64;
		private const int DynamicTreeThreshold = 512;
		private const int StoredThreshold = 256;
		private const int DynamicThreshold = 256;
		private const int EmptyBlockCode = 2;
		private const int EmptyBlockBits = 10;
		/// <summary>
		/// Bytes held back between SetInput calls. Unread bytes start at pendingOffset, which
		/// EndBlock compacts back to zero before new input is appended at pendingCount.
		/// </summary>
		private byte[] pendingBuffer;
		private int pendingOffset;
		private int pendingCount;
		/// <summary>
		/// The caller's own array is referenced here, not copied, so its contents are read by later
		/// Process calls until the block is emitted or moved to pendingBuffer.
		/// </summary>
		private byte[] inputBuffer;
		private int inputOffset;
		private int inputCount;
		private byte[] outputBuffer;
		private int outputOffset;
		private int outputCount;
		private int outputWritten;
		/// <summary>
		/// Bits that did not fit in the previous output buffer. Process writes them first on its
		/// next call.
		/// </summary>
		private int carryBits;
		private int bitPosition;
		private int carryBitCount;
		/// <summary>
		/// Match finder output for the current block: one entry per literal or length code, each
		/// length code followed by its extra-bit value, distance code and distance extra-bit value.
		/// </summary>
		private int[] symbols;
		private int[] literalFrequencies;
		private int[] distanceFrequencies;
		private int symbolIndex;
		private int symbolCount;
		/// <summary>
		/// Serialized tree description for a const_2 block: treeDataBytes whole bytes plus
		/// treeDataBits bits of one trailing byte.
		/// </summary>
		private byte[] treeData;
		private int treeDataBytes;
		private int treeDataBits;
		private int blockSize;
		private int blockLength;
		/// <summary>
		/// Total bytes not yet encoded, counting both pendingCount and the unread part of
		/// inputBuffer.
		/// </summary>
		private int availableInput;
		private bool flushRequested;
		private bool syncFlushRequested;
		private bool finishRequested;
		private bool isFinalBlock;
		private BlockState blockState;
		private BlockType blockType;
		private int[] literalLengths;
		private int[] literalCodes;
		private int[] distanceLengths;
		private int[] distanceCodes;
		private MatchFinder matchFinder;
		private int compressionLevel;
		private bool rawDeflate;
		/// <summary>
		/// True before the first SetInput and again after Reset. The level and raw-mode setters are
		/// allowed only then.
		/// </summary>
		private bool isInitialState;
		private int storedLength;
		private int storedLengthComplement;
		/// <summary>
		/// treeDataIndex, symbolIndex and encodeStep let tree and body writing resume where the
		/// previous Process call ran out of output.
		/// </summary>
		private int treeDataIndex;
		private int currentSymbol;
		private EncodeStep encodeStep;

		public DeflateCompressor()
			:
			this(false, DefaultCompressionLevel, DefaultBlockSize, MaxCompressionLevel)
		{
		}

		public DeflateCompressor(int level)
			:
			this(false, level, DefaultBlockSize, MaxCompressionLevel)
		{
		}

		private CompressorState state = CompressorState.const_0;

		internal DeflateCompressor(bool deflateRaw, int level, int size, int maxLevel)
		{
			// Block size is checked before the level, so a call with both invalid reports the
			// block size.
			if (size < 4096 || size > 65535)
			{
				throw ArgumentChecks.smethod_1("blockSize", (object)size, "Invalid block size. Possible values are 0x1000-0xFFFF.");
			}
			if (level >= 0 && level <= maxLevel)
			{
				compressionLevel = level;
				blockSize = size;
				rawDeflate = deflateRaw;
				isInitialState = true;
			}
			else
			{
				throw ArgumentChecks.smethod_1("compressionLevel", (object)level, "Invalid compression level. Possible values are 0-" + MaxCompressionLevel + ".");
			}
		}

		public int CompressionLevel
		{
			get
			{
				return compressionLevel;
			}
			set
			{
				if (!isInitialState)
				{
					throw new System.InvalidOperationException("Compression level can be set only in initial state.");
				}
				if (value >= 0 && value <= MaxCompressionLevel)
				{
					compressionLevel = value;
					if (matchFinder != null)
					{
						matchFinder.Int32_0 = value;
					}
				}
				else
				{
					throw ArgumentChecks.smethod_1("value", (object)value, "Invalid compression level. Possible values are 0-9.");
				}
			}
		}

		public bool RawDeflate
		{
			get
			{
				return rawDeflate;
			}
			set
			{
				if (!isInitialState)
				{
					throw new System.InvalidOperationException("Deflate method can be set only in initial state.");
				}
				rawDeflate = value;
				if (matchFinder != null)
				{
					matchFinder.Boolean_0 = value;
				}
			}
		}

		public CompressorState State
		{
			get
			{
				return state;
			}
		}

		public void SetInput(byte[] input, int offset, int count, FlushMode flushMode)
		{
			if (state != CompressorState.const_0)
			{
				throw new System.InvalidOperationException("SetInput method can be called only when State is CompressorState.NewInput.");
			}
			if (input == null)
			{
				throw new System.ArgumentNullException("input", "Input buffer cannot be null.");
			}
			if (offset < 0)
			{
				throw ArgumentChecks.smethod_1("offset", (object)offset, "Offset is negative.");
			}
			if (count < 0)
			{
				throw ArgumentChecks.smethod_1("count", (object)count, "Count is negative.");
			}
			if (offset + count > input.Length)
			{
				throw new System.ArgumentException("The sum of offset and count is larger than the buffer length.");
			}
			// Buffers and the match finder are created lazily, so they pick up any level or
			// raw-mode change made through the setters beforehand.
			if (pendingBuffer == null)
			{
				pendingBuffer = new byte[blockSize];
				matchFinder = new MatchFinder(rawDeflate, MaxBits, rawDeflate ? 16 : MaxBits, compressionLevel);
			}
			availableInput = pendingCount + count;
			syncFlushRequested = (flushMode & FlushMode.flag_3) == FlushMode.flag_3;
			flushRequested = (flushMode & FlushMode.flag_1) == FlushMode.flag_1;
			finishRequested = (flushMode & FlushMode.flag_2) == FlushMode.flag_2;
			// Without a flush and with less than one block in total, the bytes are only buffered
			// and State stays const_0, so no output is produced. Example: blockSize 49152, 1000
			// pending and 2000 new bytes give 3000 and are copied.
			if (!flushRequested && availableInput < blockSize)
			{
				System.Array.Copy((System.Array)input, offset, (System.Array)pendingBuffer, pendingCount, count);
				pendingCount += count;
			}
			else
			{
				inputBuffer = input;
				inputOffset = offset;
				inputCount = count;
				// const_6 makes the next Process call start with PrepareBlock.
				blockState = BlockState.const_6;
				state = CompressorState.const_1;
			}
			isInitialState = false;
		}

		public int Process(byte[] output, int offset, int count)
		{
			if (state != CompressorState.const_1)
			{
				throw new System.InvalidOperationException("Process method can be called only when State is CompressorState.MoreOutput.");
			}
			if (output == null)
			{
				throw new System.ArgumentNullException("output", "Output buffer cannot be null.");
			}
			if (offset < 0)
			{
				throw ArgumentChecks.smethod_1("offset", (object)offset, "Offset is negative.");
			}
			if (count < 0)
			{
				throw ArgumentChecks.smethod_1("count", (object)count, "Count is negative.");
			}
			if (offset + count > output.Length)
			{
				throw new System.ArgumentException("The sum of offset and count is larger than the buffer length.");
			}
			outputBuffer = output;
			outputOffset = offset;
			outputCount = count;
			outputWritten = 0;
			// Resetting to const_0 lets the block-body step signal its outcome: it stays const_0
			// when EndBlock asks for input or a new block, and becomes const_1 or const_2
			// otherwise.
			state = CompressorState.const_0;
			if (carryBitCount > 0 && outputCount > 0)
			{
				// carryBitCount is cleared before writing because WriteBits may set a new carry if
				// this output buffer is also just one byte short.
				int carryCount = carryBitCount;
				carryBitCount = 0;
				WriteBits(carryBits, carryCount);
			}
			while (outputCount > 0)
			{
				switch (blockState)
				{
					case BlockState.const_6:
						PrepareBlock();
						blockState = BlockState.const_0;
						break;
					case BlockState.const_0:
						WriteBits(isFinalBlock ? 1 : 0, 1);
						blockState = BlockState.const_1;
						break;
					case BlockState.const_1:
						WriteBits((int)blockType, 2);
						switch (blockType)
						{
							case BlockType.const_0:
								blockState = BlockState.const_2;
								break;
							case BlockType.const_1:
								blockState = BlockState.const_5;
								break;
							case BlockType.const_2:
								blockState = BlockState.const_4;
								break;
							default:
								throw new System.InvalidOperationException("Invalid compression method.");
						}
						break;
					// Stored data must start on a byte boundary, so a partly filled byte is closed
					// with zero padding before the two 16-bit length fields.
					case BlockState.const_2:
						if (bitPosition != 0)
						{
							bitPosition = 0;
							outputOffset++;
							outputCount--;
							outputWritten++;
						}
						if (outputCount > 0)
						{
							WriteBits(storedLength, 16);
							blockState = BlockState.const_3;
						}
						break;
					case BlockState.const_3:
						// Only the low 16 bits of the complement reach the output, because
						// WriteBits keeps only the low byte of each shifted value it stores.
						WriteBits(storedLengthComplement, 16);
						blockState = BlockState.const_5;
						break;
					case BlockState.const_4:
						WriteTreeData();
						break;
					case BlockState.const_5:
						switch (blockType)
						{
							case BlockType.const_0:
								WriteStoredData();
								break;
							case BlockType.const_1:
							case BlockType.const_2:
								WriteCompressedData();
								break;
							default:
								throw new System.InvalidOperationException("Invalid compression method.");
						}
						// const_0 here means EndBlock chose another block (blockState const_6), so
						// the loop continues. Any other state is returned to the caller.
						if (state != CompressorState.const_0)
						{
							return outputWritten;
						}
						break;
					default:
						throw new System.InvalidOperationException("Invalid next state.");
				}
			}
			// The loop ended because output filled up, so the caller must call Process again with
			// more space.
			state = CompressorState.const_1;
			return outputWritten;
		}

		public int Finish()
		{
			if (state != CompressorState.const_2)
			{
				throw new System.InvalidOperationException("Finish method can be called only when State is CompressorState.Finish.");
			}
			// Reset returns the instance to its initial state so it can compress a new stream.
			Reset();
			return 0;
		}

		public void Reset()
		{
			// Dropping the arrays means the next SetInput allocates fresh buffers and a new match
			// finder with the current settings.
			pendingBuffer = null;
			inputBuffer = null;
			outputBuffer = null;
			matchFinder = null;
			distanceFrequencies = null;
			symbols = null;
			literalFrequencies = null;
			treeData = null;
			distanceCodes = null;
			literalLengths = null;
			literalCodes = null;
			distanceLengths = null;
			pendingCount = 0;
			pendingOffset = 0;
			carryBits = 0;
			carryBitCount = 0;
			bitPosition = 0;
			state = CompressorState.const_0;
			isInitialState = true;
		}

		/// <summary>
		/// Packs value least-significant bit first, starting at bitPosition within the current
		/// output byte. Example: with bitPosition 5, writing 6 bits ORs the low 3 bits into this
		/// byte, moves to the next byte, stores value &gt;&gt; 3 there and leaves bitPosition at 3.
		/// </summary>
		private void WriteBits(int value, int bitCount)
		{
			// A fresh byte is overwritten rather than ORed, so stale output content never leaks
			// into the result.
			if (bitPosition == 0)
			{
				outputBuffer[outputOffset] = (byte)value;
			}
			else
			{
				outputBuffer[outputOffset] |= (byte)(value << bitPosition);
			}
			bitPosition += bitCount;
			while (bitPosition > 8)
			{
				bitPosition -= 8;
				outputOffset++;
				outputCount--;
				outputWritten++;
				// When output runs out mid-value, the unwritten high bits and their count go to
				// carryBits and carryBitCount, and Process emits them first on its next call.
				if (outputCount == 0)
				{
					carryBits = value >> bitCount - bitPosition;
					carryBitCount = bitPosition;
					bitPosition = 0;
					return;
				}
				outputBuffer[outputOffset] = (byte) (value >> bitCount - bitPosition);
			}
			// Exactly filling a byte closes it, so the next write starts a fresh byte.
			if (bitPosition == 8)
			{
				bitPosition = 0;
				outputOffset++;
				outputCount--;
				outputWritten++;
			}
		}

		/// <summary>
		/// Chooses the block type and length for the next block and, for Huffman blocks, builds the
		/// symbols and frequencies that WriteCompressedData later emits.
		/// </summary>
		private void PrepareBlock()
		{
			isFinalBlock = false;
			blockLength = System.Math.Min(availableInput, blockSize);
			// Can be zero or negative when pendingBuffer alone covers the block, in which case no
			// new input is read.
			int inputBytes = blockLength - pendingCount;
			if (compressionLevel != 0)
			{
				// Level 0, or a sync flush with nothing left to encode, skips straight to a stored
				// block. In the second case that block is empty and only serves to align the
				// output.
				if (!syncFlushRequested || availableInput != 0)
				{
					int extraBits = 0;
					int huffmanBits = 0;
					int storedBits = 0;
					symbolCount = 0;
					symbolIndex = 0;
					blockType = BlockType.const_1;
					if (blockLength > 0)
					{
						if (symbols == null)
						{
							symbols = new int[blockSize * 4 / 3 + 4];
							literalFrequencies = new int[286];
							distanceFrequencies = new int[32];
						}
						else
						{
							System.Array.Clear((System.Array)literalFrequencies, 0, literalFrequencies.Length);
							System.Array.Clear((System.Array)distanceFrequencies, 0, distanceFrequencies.Length);
						}
						if (pendingCount > 0)
						{
							// Pending bytes are fed to the match finder before new input so symbol
							// order matches byte order. The second call appends at symbolCount.
							symbolCount = matchFinder.method_0(pendingBuffer, pendingOffset, pendingCount, symbols, symbolCount, literalFrequencies, distanceFrequencies, ref extraBits);
						}
						if (inputBytes > 0)
						{
							symbolCount += matchFinder.method_0(inputBuffer, inputOffset, inputBytes, symbols, symbolCount, literalFrequencies, distanceFrequencies, ref extraBits);
						}
						// Blocks of 64 bytes or less skip table building and always go out with
						// the fixed tables (const_1).
						if (blockLength > MinHuffmanBlockSize)
						{
							if (literalLengths == null)
							{
								literalLengths = new int[286];
								literalCodes = new int[286];
								distanceLengths = new int[32];
								distanceCodes = new int[32];
							}
							else
							{
								System.Array.Clear((System.Array)literalLengths, 0, literalLengths.Length);
								System.Array.Clear((System.Array)literalCodes, 0, literalCodes.Length);
								System.Array.Clear((System.Array)distanceLengths, 0, distanceLengths.Length);
								System.Array.Clear((System.Array)distanceCodes, 0, distanceCodes.Length);
							}
							// Symbol 256 ends every Huffman block, so it must get a code even
							// though the match finder never emits it.
							literalFrequencies[256] = 1;
							int literalCodeCount = HuffmanTables.smethod_1(literalFrequencies, literalLengths, literalCodes, MaxBits);
							int distanceCodeCount = HuffmanTables.smethod_1(distanceFrequencies, distanceLengths, distanceCodes, MaxBits);
							// Shift binds after addition, so this is (blockLength + 5) * 8.
							// Example: 1000 bytes cost an estimated 8040 bits stored.
							storedBits = blockLength + 5 << 3;
							huffmanBits = extraBits + ComputeBitCount(literalFrequencies, HuffmanTables.int_1) + ComputeBitCount(distanceFrequencies, HuffmanTables.int_3);
							int dynamicBits = extraBits + ComputeBitCount(literalFrequencies, literalLengths) + ComputeBitCount(distanceFrequencies, distanceLengths);
							// A tree-described block is built only if it saves more than 512 bits
							// before its tree cost, and kept only if it still saves more than 256
							// bits once the tree bytes and bits are added.
							if (dynamicBits < huffmanBits - DynamicTreeThreshold)
							{
								if (treeData == null)
								{
									treeData = new byte[256];
								}
								else
								{
									System.Array.Clear((System.Array)treeData, 0, treeData.Length);
								}
								HuffmanTables.smethod_4(treeData, out treeDataBytes, out treeDataBits, literalLengths, literalCodeCount, distanceLengths, distanceCodeCount);
								dynamicBits += (treeDataBytes << 3) + treeDataBits;
								if (dynamicBits < huffmanBits - DynamicThreshold)
								{
									blockType = BlockType.const_2;
									huffmanBits = dynamicBits;
								}
							}
						}
					}
					// Keeps the Huffman block when it beats the stored estimate by more than 256
					// bits. Input is consumed here because the symbols already hold the block's
					// content, while a stored block consumes input only as WriteStoredData copies
					// it.
					if (blockLength <= MinHuffmanBlockSize || huffmanBits < storedBits - StoredThreshold)
					{
						// When pendingBuffer holds more than this block, only pending bytes are
						// used and inputBuffer is untouched.
						if (pendingCount > blockLength)
						{
							pendingCount -= blockLength;
							pendingOffset += blockLength;
						}
						else
						{
							inputOffset += inputBytes;
							inputCount -= inputBytes;
							pendingCount = 0;
							pendingOffset = 0;
						}
						availableInput -= blockLength;
						if (availableInput == 0 && finishRequested)
						{
							isFinalBlock = true;
						}
						return;
					}
				}
			}
			blockType = BlockType.const_0;
			// A stored block's length field has 16 bits, so its length cannot exceed 65535.
			blockLength = System.Math.Min(blockLength, 65535);
			storedLength = blockLength;
			storedLengthComplement = ~storedLength;
			// Checked before any bytes are consumed, so availableInput still includes this block.
			if (availableInput == blockLength && finishRequested)
			{
				isFinalBlock = true;
			}
		}

		/// <summary>
		/// Estimates encoded size as the sum of each symbol's count times its code length. Example:
		/// a symbol seen 3 times with a 7-bit code adds 21 bits.
		/// </summary>
		private static int ComputeBitCount(int[] frequencies, int[] lengths)
		{
			int total = 0;
			for (int i = 0; i < frequencies.Length; i++)
			{
				total += frequencies[i] * lengths[i];
			}
			return total;
		}

		/// <summary>
		/// Writes whole tree bytes first, then the trailing partial byte's treeDataBits bits,
		/// resuming at treeDataIndex when output runs out.
		/// </summary>
		private void WriteTreeData()
		{
			while (outputCount > 0)
			{
				if (treeDataIndex < treeDataBytes)
				{
					WriteBits((int) treeData[treeDataIndex], 8);
				}
				else
				{
					if (treeDataIndex != treeDataBytes || treeDataBits <= 0)
					{
						break;
					}
					WriteBits((int) treeData[treeDataIndex], treeDataBits);
				}
				treeDataIndex++;
			}
			// Moves on to the block body only after every byte and the trailing bits are written,
			// resetting the index for the next block.
			if (treeDataIndex == treeDataBytes + (treeDataBits > 0 ? 1 : 0))
			{
				treeDataIndex = 0;
				blockState = BlockState.const_5;
			}
		}

		/// <summary>
		/// Copies raw bytes straight into the byte-aligned output, limited by the bytes left in the
		/// block and the space left in the output.
		/// </summary>
		private void WriteStoredData()
		{
			int toCopy = System.Math.Min(storedLength, outputCount);
			int copied = 0;
			if (pendingCount > 0)
			{
				copied = CopyStored(pendingBuffer, ref pendingOffset, ref pendingCount, toCopy);
				toCopy -= copied;
			}
			if (toCopy > 0)
			{
				copied += CopyStored(inputBuffer, ref inputOffset, ref inputCount, toCopy);
			}
			storedLength -= copied;
			availableInput -= copied;
			outputWritten += copied;
			if (storedLength == 0)
			{
				EndBlock();
				return;
			}
			// Output is full before the block ended, so Process returns with const_1 and resumes
			// copying later.
			state = CompressorState.const_1;
		}

		/// <summary>
		/// Copies up to maxCount bytes and advances the source. A drained source is reset to offset
		/// 0. outputWritten is left to the caller.
		/// </summary>
		private int CopyStored(byte[] source, ref int sourceOffset, ref int sourceCount, int maxCount)
		{
			if (sourceCount <= maxCount)
			{
				maxCount = sourceCount;
				System.Array.Copy((System.Array)source, sourceOffset, (System.Array)outputBuffer, outputOffset, maxCount);
				sourceOffset = 0;
				sourceCount = 0;
			}
			else
			{
				System.Array.Copy((System.Array)source, sourceOffset, (System.Array)outputBuffer, outputOffset, maxCount);
				sourceOffset = sourceOffset + maxCount;
				sourceCount = sourceCount - maxCount;
			}
			outputOffset += maxCount;
			outputCount -= maxCount;
			return maxCount;
		}

		/// <summary>
		/// Emits symbols through a four-step cycle so that a match's length code, length extra
		/// bits, distance code and distance extra bits each consume one symbols entry in order.
		/// </summary>
		private void WriteCompressedData()
		{
			// symbolIndex advances even when WriteBits ran out of output, because the unwritten
			// bits are kept in the carry.
			for (; outputCount > 0; symbolIndex++)
			{
				switch (encodeStep)
				{
					case EncodeStep.Literal:
						if (symbolIndex < symbolCount)
						{
							currentSymbol = symbols[symbolIndex];
							if (blockType == BlockType.const_1)
							{
								WriteBits(HuffmanTables.int_2[currentSymbol], HuffmanTables.int_1[currentSymbol]);
							}
							else
							{
								WriteBits(literalCodes[currentSymbol], literalLengths[currentSymbol]);
							}
							// Codes above 256 are lengths, so the next three entries describe the
							// rest of the match.
							if (currentSymbol > 256)
							{
								encodeStep = EncodeStep.LengthExtra;
							}
						}
						else if (symbolIndex == symbolCount)
						{
							if (blockType == BlockType.const_1)
							{
								WriteBits(HuffmanTables.int_2[256], HuffmanTables.int_1[256]);
							}
							else
							{
								WriteBits(literalCodes[256], literalLengths[256]);
							}
						}
						else
						{
							// Reached on the pass after the end-of-block code at symbolIndex ==
							// symbolCount was written, and only if output space remains.
							EndBlock();
							return;
						}
						break;
					case EncodeStep.LengthExtra:
						int lengthExtraBits;
						// In raw mode, length symbol 285 carries a 16-bit extra value. Otherwise
						// the extra-bit count comes from MatchFinder.int_20 by symbol minus 257.
						if (rawDeflate && currentSymbol == 285)
						{
							lengthExtraBits = 16;
						}
						else
						{
							lengthExtraBits = MatchFinder.int_20[currentSymbol - 257];
						}
						if (lengthExtraBits > 0)
						{
							WriteBits(symbols[symbolIndex], lengthExtraBits);
						}
						encodeStep = EncodeStep.Distance;
						break;
					case EncodeStep.Distance:
						currentSymbol = symbols[symbolIndex];
						if (blockType == BlockType.const_1)
						{
							WriteBits(HuffmanTables.int_4[currentSymbol], HuffmanTables.int_3[currentSymbol]);
						}
						else
						{
							WriteBits(distanceCodes[currentSymbol], distanceLengths[currentSymbol]);
						}
						encodeStep = EncodeStep.DistanceExtra;
						break;
					case EncodeStep.DistanceExtra:
						int distanceExtraBits = MatchFinder.int_22[currentSymbol];
						if (distanceExtraBits > 0)
						{
							WriteBits(symbols[symbolIndex], distanceExtraBits);
						}
						encodeStep = EncodeStep.Literal;
						break;
				}
			}
			state = CompressorState.const_1;
		}

		/// <summary>
		/// Decides what follows a finished block: finish the stream, close a flush, hand leftover
		/// bytes back to pendingBuffer and ask for input, or prepare another block.
		/// </summary>
		private void EndBlock()
		{
			if (availableInput == 0)
			{
				// The final partial byte is closed with zero padding so the whole stream ends on a
				// byte boundary.
				if (finishRequested)
				{
					state = CompressorState.const_2;
					if (bitPosition > 0)
					{
						bitPosition = 0;
						outputOffset++;
						outputCount--;
						outputWritten++;
					}
					return;
				}
				if (syncFlushRequested)
				{
					// The EmptyBlockBits-bit pattern lands on a byte boundary only when
					// bitPosition + 10 is a multiple of 8 (for example bitPosition 6). Otherwise
					// an empty stored block is prepared, which aligns by padding.
					if (bitPosition != 0 && (EmptyBlockBits + bitPosition) % 8 != 0)
					{
						blockState = BlockState.const_6;
						return;
					}
					if (bitPosition > 0)
					{
						WriteBits(EmptyBlockCode, EmptyBlockBits);
					}
					// Carried bits still need writing, so the caller is sent back to Process.
					if (carryBitCount > 0)
					{
						state = CompressorState.const_1;
						return;
					}
					state = CompressorState.const_0;
					return;
				}
				state = CompressorState.const_0;
				if (bitPosition > 0)
				{
					if (flushRequested)
					{
						// Fills the current byte with the low bits of the empty-block pattern and
						// carries the rest. Example: bitPosition 3 writes 5 bits and carries 2 >>
						// 5 in 5 bits.
						int padBits = 8 - bitPosition;
						WriteBits(EmptyBlockCode, padBits);
						carryBits = EmptyBlockCode >> padBits;
						carryBitCount = EmptyBlockBits - padBits;
					}
					else
					{
						// Without a flush the partial byte is moved into the carry and rewritten
						// by the next Process call, so later output continues the same bit stream.
						carryBits = outputBuffer[outputOffset];
						carryBitCount = bitPosition;
						bitPosition = 0;
					}
				}
				return;
			}
			// Less than one block is left and no flush was asked for, so the leftover bytes move
			// into pendingBuffer and State const_0 asks for more input.
			if (!flushRequested && availableInput < blockSize)
			{
				state = CompressorState.const_0;
				if (bitPosition > 0)
				{
					carryBits = outputBuffer[outputOffset];
					carryBitCount = bitPosition;
					bitPosition = 0;
				}
				// Unread pending bytes are first moved to the front, and the rest of inputBuffer
				// is appended after them.
				if (pendingCount > 0)
				{
					System.Array.Copy((System.Array)pendingBuffer, pendingOffset, (System.Array)pendingBuffer, 0, pendingCount);
					pendingOffset = 0;
					System.Array.Copy((System.Array)inputBuffer, inputOffset, (System.Array)pendingBuffer, pendingCount, inputCount);
				}
				else
				{
					System.Array.Copy((System.Array)inputBuffer, inputOffset, (System.Array)pendingBuffer, 0, inputCount);
				}
				inputCount = 0;
				pendingCount = availableInput;
				return;
			}
			// At least one full block remains, or a flush was requested, so another block is
			// prepared within the same Process call.
			blockState = BlockState.const_6;
		}

		/// <summary>
		/// Tracks which part of the current symbol WriteCompressedData writes next, so a match
		/// split across Process calls resumes at the right step.
		/// </summary>
		private enum EncodeStep
		{
			Literal,
			LengthExtra,
			Distance,
			DistanceExtra
		}
	}
}
