namespace AlteZo
{
	/// <summary>
	/// UNKNOWn is last. Adding a kind before it shifts its value.
	/// </summary>
	public enum JobKind
	{
		DOWNLOAD,
		DOWNEXTERN,
		READFILE,
		SAVEFILE,
		COPYAPK,
		DESFILE,
		UNKNOWn
	}
	public enum JobState
	{
		/// <summary>
		/// WAIT is 0, so a fresh job state starts as waiting.
		/// </summary>
		WAIT,
		WORK,
		FAIL,
		FINISH
	}
}
