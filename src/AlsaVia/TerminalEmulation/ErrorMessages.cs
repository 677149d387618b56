using System;
using System.Globalization;

namespace AlsaVia.TerminalEmulation 
{
    /// <summary>
	/// Contains common string constants that describe terminal exceptions.
	/// </summary>
    internal class ErrorMessages
    {
        /// <summary>
        /// Indicates that control is already bound to a channel.
        /// </summary>
        public const string AlreadyBound = "The terminal is already bound to a channel.";

        /// <summary>
        /// Indicates that connection has been closed.
        /// </summary>
        public const string ConnectionClosed = "Connection closed.";

        /// <summary>
        /// Indicates that terminal cannot send data because it's not bound to a channel.
        /// </summary>
        public const string NotBoundToChannel = "Cannot send data because the terminal is not bound to a channel.";

        /// <summary>
        /// Indicates that terminal cannot send data because underlying channel was disconnected.
        /// </summary>
        public const string ChannelNotConnected = "Cannot send data because the underlying channel is not connected.";

        /// <summary>
        /// Indicates that channel is disconnected.
        /// </summary>
        public const string UnderlyingChannelNotConnected = "The underlying channel is not connected.";

        /// <summary>
        /// Indicates that palette index is invalid.
        /// </summary>
        public const string PaletteIndexOutOfRange = "Palette index must be greater or equal than 0 and less than 256.";

        /// <summary>
        /// Indicates that given bitmap font format is not recognized.
        /// </summary>
        public const string UnrecognizedFontFormat = "Unrecognized font format.";

        /// <summary>
        /// Indicates that given operation cannot be performed before the screen is locked.
        /// </summary>
        public const string ScreenBufferNotLocked = "Cannot perform the operation because the screen buffer is not locked.";

        /// <summary>
        /// Indicates that terminal screen is locked and cannot be used without unlocking it first.
        /// </summary>
        public const string ScreenBufferLocked = "Cannot perform the operation because the screen buffer is locked.";

        /// <summary>
        /// Indicates that given scroll region is invalid.
        /// </summary>
        public const string InvalidScrollArea = "Invalid scroll area.";

        /// <summary>
        /// Indicates that file contains image capture data in unknown format.
        /// </summary>
        public const string UnknownCaptureFormat = "Unknown capture format.";

        /// <summary>
        /// Indicates that remote exec command is not supported in terminal command mode.
        /// </summary>
        public const string RemoteExecTerminalModeUnsupported = "Remote exec in terminal mode is not supported.";

        /// <summary>
        /// Indicates that remote shell does not recognize echo command.
        /// </summary>
        public const string UnsupportedShellNoEcho = "Unsupported shell - echo command not supported.";

        /// <summary>
        /// Indicates that returned data for echo command could not be parsed.
        /// </summary>
        public const string UnsupportedShellUnexpectedEchoOutput = "Unsupported shell - unexpected echo command output.";

        /// <summary>
        /// Indicates that remote shell resembles DOS shell but it does not report exit code.
        /// </summary>
        public const string UnsupportedShellNoExitCode = "Unsupported shell - looks DOS-like but does not report exit code.";

        /// <summary>
        /// Indicates that exit code could not be determined based on response data.
        /// </summary>
        public const string UnsupportedShellExitCodeUnknown = "Unsupported shell - unable to determine exit code.";

        /// <summary>
        /// Indicates that remote exec command cannot read response from the server.
        /// </summary>
        public const string UnsupportedShellUnreadableResponse = "Unsupported shell - unable read response.";

        /// <summary>
        /// Indicates that remote shell type is not supported.
        /// </summary>
        public const string UnsupportedShellFormat = "Unsupported shell '{0}'.";

        /// <summary>
        /// Indicates that cannot start new command until the previous one is completed.
        /// </summary>
        public const string CommandWhileRunning = "Cannot send command while running (response of previous command "
                                           + "or welcome message has not been read - call ReadAll method first).";

        /// <summary>
        /// Indicates that prompt response data could not be read because no command is running.
        /// </summary>
        public const string ReadResponseWithoutCommand = "Cannot read response when no command is running.";

        /// <summary>
        /// Indicates that the command failed to process.
        /// </summary>
        public const string CommandProcessingFailed = "Unable to process command.";

        /// <summary>
        /// Indicates that response failed to process.
        /// </summary>
        public const string ResponseProcessingFailed = "Unable to process response.";

        /// <summary>
        /// Indicates that prompt could not be detected.
        /// </summary>
        public const string PromptDetectionFailed = "Unable to detect prompt.";

        /// <summary>
        /// Indicates that response reading timed out.
        /// </summary>
        public const string ResponseTimedOut = "Response reading timed out.";

        /// <summary>
        /// Indicates that decoder entered invalid state.
        /// </summary>
        public const string InvalidDecoderState = "Invalid decoder state ({0}).";

        /// <summary>
        /// Indicates that command text contains invalid character.
        /// </summary>
        public const string CommandInvalidCharacter = 
            "Command contains invalid character 0x{0:X2} at position {1}.";

        /// <summary>
        /// Indicates that prompt pattern contains invalid character.
        /// </summary>
        public const string PromptInvalidCharacter = "Prompt contains invalid character 0x{0:X2} at position {1}.";

        /// <summary>
        /// Indicates that async operation is already started.
        /// </summary>
        public const string 
            OperationPending = "Another operation is pending.";

        /// <summary>
        /// Indicates that given font family is not supported.
        /// </summary>
        public const string 
            UnsupportedFontFamily = "Unsupported font family.";

        /// <summary>
        /// Indicates that match not found using the provided font description.
        /// </summary>
        public const string 
            FontFamilyNotFound = "Font family not found.";

        /// <summary>
        /// Indicates that control is in automatic data processing mode and cannot receive
        /// data manually.
        /// </summary>
        public const string 
            AutomaticModeReceive = 
            "Cannot receive and process data while in 'automatic' processing mode. "
            + "Use TerminalControl.SetDataProcessingMode method to disable automatic processing first.";

        /// <summary>
        /// Indicates that palette is read-only.
        /// </summary>
        public const string 
            ReadOnlyPalette = "Cannot change read-only palette. Create a new palette to change colors.";

        /// <summary>
        /// Indicates that method is called and Prompt property is not set.
        /// </summary>
        public const string 
            PromptPropertyRequired = "Cannot perform operation, please specify the Prompt property first.";

        /// <summary>
        /// Indicates that background data processing could not be started.
        /// </summary>
        public const string 
            BackgroundProcessingStartFailed = "Unable to start background data processing.";

        /// <summary>
        /// Indicates that background data processing could not be stopped.
        /// </summary>
        public const string 
            BackgroundProcessingStopFailed = "Unable to stop background data processing.";

        /// <summary>
        /// Indicates that file download or upload operation is already in progress
        /// and another download or upload operation cannot start yet.
        /// </summary>
        public const string 
            FileTransferInProgress = "Cannot start file transfer while another file transfer is still in progress.";

        /// <summary>
        /// Indicates that remote end is still transmitting data and file transfer cannot start.
        /// </summary>
        public const string 
            FileTransferPendingData = "Cannot start file transfer, make sure you processed all incoming data first.";

        /// <summary>
        /// The private constructor means the class is used only through its constants and static
        /// members.
        /// </summary>
        private ErrorMessages()
        {
        }

        /// <summary>
        /// Format provider used to format the messages.
        /// </summary>
        public static readonly IFormatProvider FormatProvider = CultureInfo.CurrentCulture;
    }
}
