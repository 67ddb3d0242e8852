/// <summary>
/// Shader quality levels, handed to Lua as ShaderLevel.Level.
/// </summary>
public class ShaderLevel
{
    public enum Level
    {
        High,
        Medium,
        Low,
        None
    }
}
