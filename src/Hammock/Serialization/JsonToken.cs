/*
 * Token kinds for a JSON lexer; Unknown is 0 and the rest count up from 1 in order.
 */
namespace Hammock.Serialization
{
    public enum JsonToken
    {
        Unknown = 0,
        LeftBrace,
        RightBrace,
        Colon,
        Comma,
        LeftBracket,
        RightBracket,
        String,
        Number,
        True,
        False,
        Null
    }
}
