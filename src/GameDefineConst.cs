/// <summary>
/// Holds the game-wide constants that other code reads by name: a difficulty enum, scene names,
/// level indices, animation state names, index numbers for score kinds, sound effects and music
/// tracks, a list of slogans, and a small set of mutable score values. Every member is static, so
/// one copy is shared by the whole program. Most fields are static readonly, and only the
/// CACHE_SCORE_* fields can be changed at run time.
/// </summary>
public static class GameDefineConst {
	public static readonly string FACEBOOK_URL = "https://www.facebook.com/example-school-page/";
	public static readonly string FACEBOOK_ZENSAFEN_URL = "https://www.facebook.com/example-club-page/";

	/// <summary>
	/// The values 0, 1 and 2 run in the same order as the easy, normal or medium, and hard columns
	/// that the GameDesign sheets read for each row.
	/// </summary>
	public enum enumGameMode
	{
		GAME_MODE_EASY = 0,
		GAME_MODE_MEDIUM = 1,
		GAME_MODE_HARD = 2,
	}
	//////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////
	public static readonly string GAME_SCENCE_GAMEPLAY = "GamePlay";
	public static readonly string GAME_SCENCE_MENU = "Menu";


	//////////////////////////////////////////////////////////////////////
	public static readonly int GAME_LEVEL_SAPA = 0;
	public static readonly int GAME_LEVEL_MEKONG = 1;
	public static readonly int GAME_LEVEL_HALONG = 2;
	public static readonly int GAME_LEVEL_HANOI = 3;
	public static readonly int GAME_LEVEL_HCM = 4;
	//////////////////////////////////////////////////////////////////////
	//RECYCLE_BIN
	public static readonly string RECYCLE_BIN_ANIM_IDLE = "01_idle";
	public static readonly string RECYCLE_BIN_ANIM_JUMP = "02_jump";
	//CHARACTER
	public static readonly string CHARACTER_ANIM_IDLE = "idle";
	public static readonly string CHARACTER_ANIM_RUN = "run";
	public static readonly string CHARACTER_ANIM_STUN = "stun";
	public static readonly string CHARACTER_ANIM_WALK = "walk";

	public static readonly string CHARACTER_ANIM_JUMP = "jump";
	public static readonly string CHARACTER_ANIM_JUMP2 = "jump2";

	/// <summary>
	/// The four collect animations differ only in their two-digit suffix, 01 to 04.
	/// </summary>
	public static readonly string CHARACTER_ANIM_COLLECT_ITEM1 = "eat_trash_01";
	public static readonly string CHARACTER_ANIM_COLLECT_ITEM2 = "eat_trash_02";
	public static readonly string CHARACTER_ANIM_COLLECT_ITEM3 = "eat_trash_03";
	public static readonly string CHARACTER_ANIM_COLLECT_ITEM4 = "eat_trash_04";
	//////////////////////////////////////////////////////////////////////
	//SCORE
	public static readonly int DEFINE_SCORE_PER_SECOND = 0;
	public static readonly int DEFINE_SCORE_OF_TRASH = 1;
	public static readonly int DEFINE_SCORE_OF_MONSTER = 2;
	public static readonly int DEFINE_SCORE_OF_HEART = 3;
	public static readonly int DEFINE_SCORE_OF_BONUS = 4;
	// SFX
	public static readonly int SFX_JUMP = 0;
	public static readonly int SFX_HIT_MONSTER = 1;
	public static readonly int SFX_KILL_MONSTER = 2;
	public static readonly int SFX_BUTTON = 3;
	public static readonly int SFX_LEVEL_COMPLETE = 4;
	public static readonly int SFX_SCORE_X1 = 5;
	public static readonly int SFX_SCORE_X2 = 6;
	public static readonly int SFX_SCORE_X3 = 7;
	public static readonly int SFX_SCORE_X4 = 8;
	public static readonly int SFX_SCORE_X5 = 9;
	public static readonly int SFX_SCORE_X6 = 10;
	public static readonly int SFX_SCORE_X7 = 11;
	public static readonly int SFX_SCORE_X8 = 12;
	public static readonly int SFX_SCORE_X9 = 13;
	public static readonly int SFX_SCORE_X10 = 14;
	public static readonly int SFX_SCORE_X11 = 15;
	public static readonly int SFX_SCORE_X12 = 16;
	public static readonly int SFX_SCORE_X13 = 17;
	public static readonly int SFX_SCORE_X14 = 18;
	public static readonly int SFX_SCORE_X15 = 19;
	public static readonly int SFX_SHARE = 20;
	public static readonly int SFX_GAME_OVER1 = 21;
	public static readonly int SFX_GAME_OVER2 = 22;
	public static readonly int SFX_GAME_OVER3 = 23;
	public static readonly int SFX_GAME_OVER4 = 24;
	public static readonly int SFX_THROWING_TRASH = 25;
	public static readonly int SFX_COUNTING_SCORE = 26;

	// BGM
	public static readonly int BGM_INGAME = 0;
	public static readonly int BGM_INGAME_HALONG = 1;
	public static readonly int BGM_INGAME_HANOI = 2;
	public static readonly int BGM_INGAME_HCM = 3;
	public static readonly int BGM_INGAME_SAPA = 4;
	public static readonly int BGM_INGAME_MEKONG = 5;

	public static readonly int BGM_GAME_WIN = 6;
	public static readonly int BGM_GAME_LOSE = 7;
	public static readonly int BGM_IN_MENU = 8;

	//slogan
	public static readonly string[] slowgans = {
		"Việt Nam thật đẹp, chúng em cùng chung sức giữ gìn",
		"Mỗi người đều góp sức, giữ nước Việt sạch xanh",
		"Em không vứt rác ở nhà, và ngoài đường cũng vậy",
		"Bỏ rác vào thùng, anh hùng đất Việt",
		"Hãy ngưng xả rác, cùng bác rùa xanh",
		"Giữ gìn sạch xanh, cùng anh thần rùa",
		"Bé đừng xả rác, người khác phải dọn",
		"Rác là nguồn gây ô nhiễm, hãy làm sạch rác ở mọi nơi",
		"Xả rác bừa bãi, làm hại tương lai",
		"Muốn thành người hùng? Chung tay nhặt rác!"
	};

	//CÁC ĐIỂM THƯỜNG TĂNG SAU MỖI 1S KHI CHẠY
	public static float CACHE_SCORE_PER_SEC = 1;
	public static float CACHE_SCORE_OF_TRASH = 1;
	public static float CACHE_SCORE_OF_MONSTER = 1;
	public static float CACHE_SCORE_OF_HEART = 1;
	public static float CACHE_SCORE_OF_BONUS = 1;
	//////////////////////////////////////////////////////////////////////
}
