/*
 * Splits a command line into positional arguments, options and an optional trailing redirect, then
 * expands $NAME references in the arguments from a dictionary. The constructor does one character
 * pass driven by a ParseState value plus quote and escape flags, followed by a substitution pass.
 * GetOptionValue and the properties only read the results.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AlsaVia
{
	internal class CommandLineSplitter
	{
		private string text;
		private List<string> arguments;
		private List<string> options;
		/// <summary>
		/// Arguments and options in input order; substitution later changes only the arguments
		/// list, so this keeps unexpanded text.
		/// </summary>
		private List<string> tokens;

		/// <summary>
		/// Text from the first unquoted '&gt;' or '|' to the end, that character included; null
		/// when absent.
		/// </summary>
		private string redirectTarget;

		/// <summary>
		/// ShortOption adds each character as its own option, so "-ab" gives "a" and "b"; reaching
		/// a quote turns it into QuotedOption, which collects the rest whole.
		/// </summary>
		private enum ParseState
		{
			None = 0,
			Word = 1,
			ShortOption = 2,
			LongOption = 3,
			QuotedOption = 4,
			Redirect = 5,
		}

		public CommandLineSplitter(string input, Dictionary<string, string> environment, bool allowOptions) 
			: this(input != null ? new StringBuilder(input) : null, environment, allowOptions)
		{
		}

		public CommandLineSplitter(StringBuilder input, Dictionary<string, string> environment, bool allowOptions)
		{
			if(input == null)
			{
				throw new ArgumentNullException("input");
			}
			if(environment == null)
			{
				throw new ArgumentNullException("environment");
			}
			this.text = input.ToString();
			this.arguments = new List<string>();
			this.options = new List<string>();
			this.tokens = new List<string>();
			ParseState state = ParseState.None;
			bool inQuotes = false;
			bool escaped = false;
			StringBuilder buffer = new StringBuilder();
			for(int i = 0; i < input.Length; i++)
			{
				char c = input[i];
				// Control characters are dropped, except tab, which counts as a space.
				if(c < ' ')
				{
					if(c != '\t')
					{
						continue;
					}
					c = ' ';
				}
				char c2 = c;
				// An escaped character is classed as a plain letter so it cannot act as a quote,
				// dash or separator, yet c itself is appended.
				if(escaped)
				{
					escaped = false;
					c2 = 'a';
				}
				if(c2 == '\\')
				{
					escaped = true;
					continue;
				}
				if(c2 == '"')
				{
					if(state == ParseState.None)
					{
						state = ParseState.Word;
					}
					if(!inQuotes)
					{
						inQuotes = true;
						if(state == ParseState.ShortOption)
						{
							state = ParseState.QuotedOption;
						}
					}
					else if(i < input.Length - 1 && input[i + 1] == c)
					{
						// A doubled quote inside quotes yields one literal quote.
						i++;
						buffer.Append(c);
					}
					else
					{
						inQuotes = false;
					}
					continue;
				}
				// A '-' starts an option only at a token start: "--" gives a long option, one '-'
				// a short one; elsewhere it is literal.
				if(c2 == '-' && allowOptions)
				{
					if(state == ParseState.None)
					{
						if(i < input.Length - 1 && input[i + 1] == c)
						{
							state = ParseState.LongOption;
							i++;
						}
						else
						{
							state = ParseState.ShortOption;
						}
					}
					else
					{
						buffer.Append(c);
					}
					continue;
				}
				// Once a redirect starts, every later character, spaces included, belongs to it.
				if(c2 == ' ' || c2 == '>' || c2 == '|')
				{
					if(inQuotes)
					{
						buffer.Append(c);
					}
					else if(state == ParseState.Redirect)
					{
						buffer.Append(c);
					}
					else
					{
						if(state == ParseState.Word)
						{
							this.AddArgument(buffer.ToString());
						}
						else if(state == ParseState.LongOption || state == ParseState.QuotedOption)
						{
							this.AddOption(buffer.ToString());
						}
						buffer.Length = 0;
						if(c != '>' && c != '|')
						{
							state = ParseState.None;
						}
						else
						{
							state = ParseState.Redirect;
							buffer.Append(c);
						}
					}
					continue;
				}
				if(state == ParseState.None)
				{
					state = ParseState.Word;
				}
				if(state == ParseState.ShortOption)
				{
					this.AddOption(c.ToString());
				}
				else
				{
					buffer.Append(c);
				}
			}
			// A redirect buffer is never empty, since it starts with its '>' or '|'.
			if(buffer.Length > 0)
			{
				if(state == ParseState.Word)
				{
					this.AddArgument(buffer.ToString());
				}
				else if(state == ParseState.LongOption || state == ParseState.QuotedOption)
				{
					this.AddOption(buffer.ToString());
				}
				else if(state == ParseState.Redirect)
				{
					this.redirectTarget = buffer.ToString();
				}
			}
			// Each argument with '$' is split on spaces; a name runs over letters, digits, '?' and
			// '_', and unknown names expand to "". With HOME mapped to "/h", "a $HOME/x" becomes
			// "a /h/x".
			if(environment != null)
			{
				for(int j = 0; j < this.arguments.Count; j++)
				{
					string argument = this.arguments[j];
					if(argument.IndexOf('$') >= 0)
					{
						string[] parts = argument.Split(new char[]
						{
							' '
						});
						bool substituted = false;
						for(int k = 0; k < parts.Length; k++)
						{
							string part = parts[k];
							if(part.Length >= 2)
							{
								int next;
								for(int start = part.IndexOf('$'); start >= 0; start = part.IndexOf('$', next))
								{
									int end = start + 1;
									while(end < part.Length)
									{
										char lower = Base32Util.ToLowerInvariant(part[end]);
										if((lower < 'a' || lower > 'z') && (lower < '0' || lower > '9') && lower != '?' && lower != '_')
										{
											break;
										}
										end++;
									}
									int nameLength = end - start - 1;
									if(nameLength > 0)
									{
										substituted = true;
										string key = part.Substring(start + 1, nameLength);
										string value;
										if (!environment.TryGetValue(key, out value))
										{
											value = "";
										}
										part = part.Substring(0, start) + value + part.Substring(end);
										// Scanning resumes after the inserted value, so a '$'
										// inside a value is not expanded again.
										next = start + value.Length;
									}
									else
									{
										next = start + 1;
									}
								}
								parts[k] = part;
							}
						}
						if(substituted)
						{
							// An argument that expands to nothing is removed, and j steps back so
							// the argument shifted into its slot is still checked.
							if(parts.Length == 1 && parts[0] == "")
							{
								this.arguments.RemoveAt(j);
								j--;
							}
							else
							{
								this.arguments[j] = string.Join(" ", parts);
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Returns "" for an option equal to name, or the text after name followed by '=';
        /// otherwise null. With option "level=3", "level" gives "3", but "lev" does not match since
        /// '=' does not follow.
        /// </summary>
        public string GetOptionValue(string name)
        {
            if (name == null)
            {
                return null;
            }

            foreach (string option in options)
            {
                if (option.StartsWith(name))
                {
                    if (option.Length == name.Length)
                    {
                        return "";
                    }
                    if (option[name.Length] == '=')
                    {
                        return option.Substring(name.Length + 1);
                    }
                }
            }
            return null;
        }

		public string Text { get {return this.text;} }

        public List<string> Arguments { get {return this.arguments;} }

        public List<string> Options { get {return this.options;} }

        public List<string> Tokens { get {return this.tokens;} }

        public string RedirectTarget { get {return this.redirectTarget;} }

		/// <summary>
		/// Both helpers also append to Tokens, keeping arguments and options interleaved.
		/// </summary>
		private void AddArgument(string value)
		{
			this.arguments.Add(value);
			this.tokens.Add(value);
		}

		private void AddOption(string value)
		{
			this.options.Add(value);
			this.tokens.Add(value);
		}
	}
}
