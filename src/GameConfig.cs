/*
 * Holds the settings shared by every game: its identity and listener, the UI panel it draws into,
 * placement and scoreboard options.
 */
using com.seldelix.games.shared;
using UnityEngine;

public class GameConfig
{
    public bool RescaledGameUI = false;
    public GameInfo GameInfo;
    public IGameListener GameListener;
    public UIPanel GamePanel;
    public float GameZPosition;
    public Vector2 GameSafeZone;
    public AudioClip GameFinishedSound;
    public bool GameHasScoreboard;

    public Rect GameViewPort = new Rect(0, 0, 1024, 768);
}
