namespace Tutorial
{
	/// <summary>
	/// Shows C# calling Lua: ItfD is the shape a Lua table is viewed through (see the generated bridge).
	/// </summary>
	public class CSCallLua
	{
		public interface ItfD
		{
			int f1 { get; set; }

			int f2 { get; set; }

			int add(int a, int b);
		}
	}
}
