/// <summary>
/// Named delegate types, grouped by signature, for callbacks across the program. The Common forms
/// take object parameters, so value-type arguments are boxed and handlers must cast them back. The
/// Re forms return a value, and the rest take fixed typed parameters. Delegate types with equal
/// signatures are still distinct, so an instance of one cannot be assigned to a variable of another
/// without wrapping.
/// </summary>
public class ZalroviaDelegate
{
	/// <summary>
	/// 多参数无返回的通用代理
	/// </summary>
	public delegate void CommonDelegateParam1(object param1);
	/// <summary>
	/// 多参数无返回的通用代理
	/// </summary>
	public delegate void CommonDelegateParam2(object param1, object param2);
	/// <summary>
	/// 多参数无返回的通用代理
	/// </summary>
	public delegate void CommonDelegateParam3(object param1, object param2, object param3);
	/// <summary>
	/// 多参数无返回的通用代理
	/// </summary>
	public delegate void CommonDelegateParam4(object param1, object param2, object param3, object param4);
	/// <summary>
	/// 多参数无返回的通用代理
	/// </summary>
	public delegate void CommonDelegateParam5(object param1, object param2, object param3, object param4, object param5);
	/// <summary>
	/// 多参数无返回的通用代理
	/// </summary>
	public delegate void CommonDelegateParam6(object param1, object param2, object param3, object param4, object param5, object param6);
	/// <summary>
	/// 多参数无返回的通用代理
	/// </summary>
	public delegate void CommonDelegateParam7(object param1, object param2, object param3, object param4, object param5, object param6, object param7);

	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// 多参数、返回Object的通用代理
	/// </summary>
	public delegate object CommonReDelegateParam();
	/// <summary>
	/// 多参数、返回Object的通用代理
	/// </summary>
	public delegate object CommonReDelegateParam1(object param1);
	/// <summary>
	/// 多参数、返回Object的通用代理
	/// </summary>
	public delegate object CommonReDelegateParam2(object param1, object param2);
	/// <summary>
	/// 多参数、返回Object的通用代理
	/// </summary>
	public delegate object CommonReDelegateParam3(object param1, object param2, object param3);
	/// <summary>
	/// 多参数、返回Object的通用代理
	/// </summary>
	public delegate object CommonReDelegateParam4(object param1, object param2, object param3, object param4);
	/// <summary>
	/// 多参数、返回Object的通用代理
	/// </summary>
	public delegate object CommonReDelegateParam5(object param1, object param2, object param3, object param4, object param5);
	/// <summary>
	/// 无参数Void返回的代理定义
	/// </summary>
	public delegate void DelegateVoid();

	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// Object参数、返回Bool的代理定义
	/// </summary>
	public delegate bool ReDelegateBoolParam1(object param1);
	/// <summary>
	/// 无参数、返回Bool的代理定义
	/// </summary>
	public delegate bool ReDelegateBool();

	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// 无参数、返回Float的代理定义
	/// </summary>
	public delegate float ReDelegateFloat();
	/// <summary>
	/// 无参数、返回Int的代理定义
	/// </summary>
	public delegate int ReDelegateInt();


	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// ArrayList参数、Void返回的代理定义
	/// </summary>
	public delegate void DelegateArrayList(System.Collections.ArrayList al);


	/// <summary>
	/// Bool参数、Void返回的代理定义
	/// </summary>
	public delegate void DelegateBool(bool b);
	/// <summary>
	/// Float参数、Void返回的代理定义
	/// </summary>
	public delegate void DelegateFloat(float f);

	/// <summary>
	/// A method taking long cannot bind here: value-type parameters must match exactly, so
	/// DelegateLong is the separate form.
	/// </summary>
	public delegate void DelegateInt(int i);
	public delegate void DelegateLong(long l);

	/// <summary>
	/// A method taking object also binds here, since reference-type parameters accept contravariant
	/// method groups.
	/// </summary>
	public delegate void DelegateString(string s);

	/// <summary>
	/// Likewise, a method taking Component or UnityEngine.Object can be bound, as Transform derives
	/// from both.
	/// </summary>
	public delegate void DelegateTransform(UnityEngine.Transform t);

	/// <summary>
	/// Vector2 is a struct, so each handler gets its own copy and changes do not reach the caller.
	/// </summary>
	public delegate void DelegateVector2(UnityEngine.Vector2 vector);

	/// <summary>
	/// The same copy rule holds for Vector3.
	/// </summary>
	public delegate void DelegateVector3(UnityEngine.Vector3 vector);

	//-----------------------------------------------------------------------------------------------
	public delegate void DelegateBoolBool(bool b1, bool b2);

	/// <summary>
	/// A DelegateBoolInt variable cannot hold a DelegateBoolLong instance, even when both wrap
	/// compatible methods.
	/// </summary>
	public delegate void DelegateBoolInt(bool b, int i);
	public delegate void DelegateBoolLong(bool b, long l);
	public delegate void DelegateBoolString(bool b, string s);
	//-----------------------------------------------------------------------------------------------
	public delegate void DelegateIntInt(int i1, int i2);
	//-----------------------------------------------------------------------------------------------
	public delegate void DelegateLongInt(long l, int i);

	/// <summary>
	/// Parameter order matters: DelegateLongBool and DelegateBoolLong are not interchangeable, and
	/// a handler must list long first here.
	/// </summary>
	public delegate void DelegateLongBool(long l, bool b);

	public delegate void DelegateLongString(long l, string s);

	//-----------------------------------------------------------------------------------------------
	public delegate void DelegateStringInt(string s, int i);

	/// <summary>
	/// Both parameters are strings, so argument order is the only guide to which value is which.
	/// </summary>
	public delegate void DelegateStringString(string s1, string s2);
}
