/// <summary>
/// Wraps a fixed piece of text. Only the shared open and close parenthesis instances can exist, and
/// ToString returns their text.
/// </summary>
internal class ImapToken
{
	private readonly string text;
	public static readonly ImapToken OpenParenthesis = new ImapToken("(");
	public static readonly ImapToken CloseParenthesis = new ImapToken(")");
	private ImapToken(string value)
	{
		text = value;
	}
	public override string ToString()
	{
		return text;
	}
}
