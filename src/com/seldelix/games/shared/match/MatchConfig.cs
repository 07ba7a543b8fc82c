/*
 * Game settings plus the folder that piece images load from, which defaults to streaming assets.
 */
using UnityEngine;
using com.next.utils;

namespace com.seldelix.games.shared.match
{
public class MatchConfig : GameConfig
{
	
	public string Directory = Application.streamingAssetsPath + "/";
	
}
}
