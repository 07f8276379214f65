namespace PhantasmLib
{
    public enum Button_Behaviour
    {
        GAME_START, GAME_LEVEL, GAME_LOAD, GAME_SAVE, GAME_EXIT, GOTO_MENU, NULL, BACK,
        NEW_MENU, CLOSEMENU, SET_PLAYER, SET_LEVEL, SET_SLIDERUP, SET_SLIDERDOWN, DRAW_SETPLAYER, SAVE_PARAMETER, CANCEL
    }

    //Enemy or player animation status enumeration
    public enum PlayerAnimStatus { Idle, WeaponIdle, Walk, Move, Tackle, Death, Quick_Attack, Heavy_Attack, Move_Attack, Hurt };

    //Player game status
    public enum PlayerGameStatus { Death, ReachedFinishedBox, KilledAllEnemies, None }

    //Mini map type selection
    enum MiniMapType { SCROLLING, POSITION_MAPPING, NONE }

    //Enemy type selection
    public enum EnemyType { ROBOT, CHARACTER, NONE }

    //Sound emitter enumeration
    public enum SoundEmitterType { Player, Robot, RBA, Character, BackGround, Trap}

    //Which variable to use in order to lookat/face the player at  specific X and Z points
    public enum EnemyLookATType { PlayerPosition, FinishBoxMinZ, FinishBoxMinX, FinishBoxMaxZ, FinishBoxMaxX, NONE }


    /// <summary>
    /// getLevelTypeFromString maps these names, and anything unknown, to values.
    /// </summary>
    public enum LevelType { REACHFINISHBOX, KILLALLENEMIES, BOTH, NONE }

    /// <summary>
    /// Values are matched by name in getAnimation2DFromString, so renaming one breaks parsing.
    /// </summary>
    public enum ANIMATION2D { TRANSLATE_UP, TRANSLATE_DOWN,TRANSLATE_UPDOWN,TRANSLATE_LEFT,TRANSLATE_RIGHT, 
    TRANSLATE_LEFTRIGHT, SCALE_UP, SCALE_DOWN, SCALE_UPDOWN, NONE};
}
