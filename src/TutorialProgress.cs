/// <summary>
/// チュートリアル進捗
/// ClientPrefs.tutorialProgress holds the index of the current tutorial content, or NONE once the
/// tutorial is finished.
/// </summary>
public static class TutorialProgress
{
	public const int NONE = -1;		// チュートリアル終了
}
