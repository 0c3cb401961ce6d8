using UnityEngine;

public static class Constants
{
    // This value is use to compare 2 number is the same,
    // because there always wrong with floating point comparison,
    // so sometime 2 number will never equal then we use this to equal them approximately
    public static float EPSILON = 0.00001f;

    // Camera
	public static float GAMECAMERA_BASE_START;
	public static float GAMECAMERA_BASE_GAMEPLAY;
	public static float GAMECAMERA_RESULT_ZOOM;

    // Rate Game
    public static int RATE_GAME_FIRST_RATE;
    public static int RATE_GAME_SECOND_RATE;

	/// <summary>
	/// Missing keys read through SimpleJSON's AsFloat and AsInt, so an absent setting comes out as
	/// zero rather than throwing.
	/// </summary>
	public static void Load(SimpleJSON.JSONNode root)
	{
		GAMECAMERA_BASE_START = root["gamecamera_base_start"].AsFloat;
		GAMECAMERA_BASE_GAMEPLAY = root["gamecamera_base_gameplay"].AsFloat;
		GAMECAMERA_RESULT_ZOOM = root["gamecamera_result_zoom"].AsFloat;

        RATE_GAME_FIRST_RATE = root["rate_game_first_rate"].AsInt;
        RATE_GAME_SECOND_RATE = root["rate_game_second_rate"].AsInt;
	}
}
