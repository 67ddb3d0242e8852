/// <summary>
/// Error categories; None is 0, and Unkown (spelled this way) is last.
/// </summary>
public enum ErrorSystemOption
{
	None,
	ManifestDownLoadErr,
	NetWorkErr,
	ManifestParseErr,
	JobErr,
	ShowSplashErr,
	ShowUpdateAppErr,
	Unkown
}
