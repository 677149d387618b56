using System;
using System.Linq;

namespace AlsaVia.TerminalEmulation {
    /// <summary>
    /// Expects responses to a given set of inputs.
    /// </summary>
    /// <remarks>
    /// This class is used to wait for changes in the command prompt to
    /// decide when a command has finished to enter the next command. For
    /// this, it searches for one of the inputStrings in the output that
    /// signals that the remote application is waiting for input.
    /// </remarks>
    internal class PromptMatcher {
        private readonly string[] prompts;
        private readonly EscapeSequenceDecoder decoder;

        /// <summary>
        /// Creates a new instance of the PromptMatcher class.
        /// </summary>
        private PromptMatcher(TerminalOptions options, string[] inputStrings) {
            this.decoder = new EscapeSequenceDecoder(options);
            this.prompts = new string[inputStrings.Length];
            for (int i = 0; i < this.prompts.Length; i++) {
                string toTrim = inputStrings[i];
                this.prompts[i] = toTrim;
            }
        }

        /// <summary>
        /// Creates a new instance of the PromptMatcher class.
        /// </summary>
        public static PromptMatcher Create(TerminalOptions options, string[] inputStrings) {
            // Returns null for no prompts, so callers must check the result before use.
            if ((inputStrings == null) || (inputStrings.Length <= 0)) {
                return null;
            }
            return new PromptMatcher(options, inputStrings);
        }

        public bool EndsWithPrompt(string screenText) {
            for (int i = 0; i < this.prompts.Length; i++) {
                string text = this.prompts[i];
                // Uses the last occurrence, so only output after the final prompt is examined.
                int num = screenText.LastIndexOf(text);
                if (num >= 0) {
                    // Remove all characters from the screen that matched the
                    // pattern. This way, we can search the remaining text for an
                    // aribtrary pattern if the remote output changes based on the
                    // user input, e.g. pressing a/o/c/C in a unix more program.
                    this.decoder.Reset();
                    bool matched = true;
                    for (int j = num + text.Length; j < screenText.Length; j++) {
                        // Text after the prompt still counts as a match when it contains only line
                        // breaks and characters the decoder accepts as part of an escape sequence;
                        // any other character rejects this prompt.
                        if ((screenText[j] != '\r') && (screenText[j] != '\n') && !this.decoder.Process(screenText[j])) {
                            matched = false;
                            break;
                        }
                    }
                    if (matched) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
