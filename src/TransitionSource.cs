using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The component of the main scene object "TransitionSourceManager", which screens find by that
/// tag. It remembers where screens were opened from, so back buttons can return there:
///  - which window led to which. SetTransitionSource(from, to) records that "to" was opened from
///    "from", and GetTransitionSource("to") gives "from" back.
///  - the panel path list that opens each window, set per window in the Inspector. GetPathList
///    returns a copy, so a button may rewrite its own list without changing the stored one.
///  - the quest screens to return to: MapPath, WorldPath and DungeonPath, written by the quest
///    screens, and the last entry of the Quest and MultiQuest path lists, which QuestTransition
///    points at the map or world screen shown last.
/// It is made once with the other main scene objects and survives scene loads.
/// </summary>
public class TransitionSource : SingletonMonoBehaviour<TransitionSource>
{
	/// <summary>
	/// The panel paths that open one window, in the order TransitionManager loads them.
	/// </summary>
	[Serializable]
	public class SourcePath
	{
		public eTransitionSource windowType;
		public List<string> pathList;
	}

	private const string DungeonPrefabPath = "SamplePanels/Main/Quest/DungeonPrefab/";

	[SerializeField]
	private List<SourcePath> sourcePathList;

	[SerializeField]
	private string mapPath = "SamplePanels/Main/Quest/Window/Quest";

	[SerializeField]
	private string worldPath = DungeonPrefabPath + "Map0_World0";

	[SerializeField]
	private string dungeonPath = DungeonPrefabPath + "SelectStageWindow";

	/// <summary>
	/// Opened window to the window it was opened from.
	/// </summary>
	private Dictionary<eTransitionSource, eTransitionSource> sourceTable = new Dictionary<eTransitionSource, eTransitionSource>();

	/// <summary>The map screen (or quest top) that quest back buttons return to.</summary>
	public string MapPath
	{
		get { return mapPath; }
		set { mapPath = value; }
	}

	/// <summary>The world screen that quest back buttons return to.</summary>
	public string WorldPath
	{
		get { return worldPath; }
		set { worldPath = value; }
	}

	/// <summary>The dungeon screen that quest back buttons return to.</summary>
	public string DungeonPath
	{
		get { return dungeonPath; }
		set { dungeonPath = value; }
	}

	private void Awake()
	{
		// The main scene objects may be made more than once; only the first one is kept.
		if (this != SingletonMonoBehaviour<TransitionSource>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Records that nextWindowType was opened from thisWindowType. A later record for the same
	/// window replaces the earlier one.
	/// </summary>
	public void SetTransitionSource(eTransitionSource thisWindowType, eTransitionSource nextWindowType)
	{
		Debug.Log("TransitionSource::SetTransitionSource() thisWindow:" + thisWindowType + ", nextWindow:" + nextWindowType);
		sourceTable[nextWindowType] = thisWindowType;
	}

	/// <summary>
	/// The window thisWindowType was last opened from, or None when nothing was recorded.
	/// </summary>
	public eTransitionSource GetTransitionSource(eTransitionSource thisWindowType)
	{
		eTransitionSource source;
		if (sourceTable.TryGetValue(thisWindowType, out source))
		{
			Debug.Log("TransitionSource::GetTransitionSource() thisWindow:" + thisWindowType + ", source:" + source);
			return source;
		}
		Debug.LogWarning("TransitionSource::GetTransitionSource() no source recorded. thisWindow:" + thisWindowType);
		return eTransitionSource.None;
	}

	/// <summary>
	/// A copy of the path list that opens windowType; empty when none is set.
	/// </summary>
	public List<string> GetPathList(eTransitionSource windowType)
	{
		SourcePath sourcePath = FindSourcePath(windowType);
		if (sourcePath == null || sourcePath.pathList == null)
		{
			Debug.LogError("TransitionSource::GetPathList() no path list. windowType:" + windowType);
			return new List<string>();
		}
		return new List<string>(sourcePath.pathList);
	}

	/// <summary>
	/// Points the quest top of the current quest type (single or multi) at the map screen mapNum.
	/// Called by the map screen when it opens.
	/// </summary>
	public void QuestTransition(int mapNum)
	{
		Debug.Log("TransitionSource::QuestTransition() mapNum:" + mapNum);
		SetQuestTopPath(DungeonPrefabPath + "Map" + mapNum);
	}

	/// <summary>
	/// Records the world screen worldNum of map mapNum as WorldPath and points the quest top of the
	/// current quest type (single or multi) at it. Called by the world screen when it opens.
	/// </summary>
	public void QuestTransition(int mapNum, int worldNum)
	{
		Debug.Log("TransitionSource::QuestTransition() mapNum:" + mapNum + ", worldNum:" + worldNum);
		WorldPath = DungeonPrefabPath + "Map" + mapNum + "_World" + worldNum;
		SetQuestTopPath(WorldPath);
	}

	/// <summary>
	/// Replaces the last entry of the Quest or MultiQuest path list, as the quest type decides.
	/// </summary>
	private void SetQuestTopPath(string path)
	{
		eTransitionSource windowType;
		switch (SingletonMonoBehaviour<DataContainer>.Instance.questData.questType)
		{
			case eQuestType.single:
				windowType = eTransitionSource.Quest;
				break;
			case eQuestType.multi:
				windowType = eTransitionSource.MultiQuest;
				break;
			default:
				Debug.LogError("TransitionSource::SetQuestTopPath() range of error. questType:" + SingletonMonoBehaviour<DataContainer>.Instance.questData.questType);
				return;
		}

		SourcePath sourcePath = FindSourcePath(windowType);
		if (sourcePath == null || sourcePath.pathList == null || sourcePath.pathList.Count == 0)
		{
			Debug.LogError("TransitionSource::SetQuestTopPath() no path list. windowType:" + windowType);
			return;
		}
		sourcePath.pathList[sourcePath.pathList.Count - 1] = path;
	}

	private SourcePath FindSourcePath(eTransitionSource windowType)
	{
		if (sourcePathList == null)
		{
			return null;
		}
		return sourcePathList.Find(x => x != null && x.windowType == windowType);
	}
}
