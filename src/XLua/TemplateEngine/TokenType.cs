/*
 * Template token kinds in order: Code (0), Eval and Text.
 */
namespace XLua.TemplateEngine
{
	public enum TokenType
	{
		Code,
		Eval,
		Text
	}
}
