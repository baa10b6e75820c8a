public partial class gameSystem {
	// Key numbers: the key of sys_key_req, sys_button_key[,11], the bit of joy
	public const int KEY_DIR_3 = 17;
	public const int KEY_DIR_4 = 18;
	public const int KEY_DIR_5 = 19;
	public const int KEY_DIR_7 = 21;
	public const int KEY_DIR_8 = 22;
	public const int KEY_DIR_9 = 23;
	public const int KEY_DIR_10 = 24;
	public const int KEY_DIR_11 = 25;
	public const int KEY_DIR_14 = 28;
	public const int KEY_DIR_15 = 29;
	public const int KEY_DIR_17 = 31;
	public const int KEY_DIR_21 = 35;
	public const int KEY_DIR_24 = 38;
	public const int KEY_DIR_28 = 42;
	public const int KEY_DIR_29 = 43;
	public const int KEY_DIR_30 = 44;
	public const int KEY_DIR_31 = 45;
	public const int KEY_DIR_MENU = 46;
	public const int KEY_DIR_ASTER = 47;
	public const int KEY_DIR_SHARP = 48;
	public const int KEY_DIR_MOVE = 49;
	public const int KEY_DIR_ANA_ALL2 = 51;
	public const int KEY_DIR_ANA_ALL3 = 52;
	public const int KEY_DIR_ANA_ALL4 = 53;
	public const int KEY_SENSOR_INIT = 54;
	public const int KEY_DIR_ALL = 55;
	public const int USER_KEY_BUTTON_MAX = 64;
	public const int KEY_LADDER = 24;	// help/contact button, read as joyTrg 1<<24
	public const int KEY_MANUVA = 15;	// damage x1.5 (ret * KEY_MANUVA / 10)
	public const int __KEY_LEFT = 12;	// page arrows, read as _KEY_DIR_SC_UP / _KEY_DIR_SC_DN
	public const int __KEY_RIGHT = 13;

	// sys_button_key columns: 0-3 hit rectangle, 4-7 base rectangle
	public const int KEY_INFO_X = 0;
	public const int KEY_INFO_Y = 1;
	public const int KEY_INFO_WIDTH = 2;
	public const int KEY_INFO_HEIGHT = 3;
	public const int KEY_INFO_DISP_WIDTH = 6;
	public const int KEY_INFO_DISP_HEIGHT = 7;

	// key_mode of key_on_proc (as sys_touch_on_buff: 0 on, 1 move, 2 off)
	public const int KEY_EVENT_ON_DOWN = 0;
	public const int KEY_EVENT_ON_MOVE = 1;
	public const int KEY_EVENT_ON_UP = 2;
	public const int KEY_EVENT_ON_ALL_DOWN = 3;

	public const int SYS_KEY_BUTTON_OFF = 0x00000200;	// b:(1<<9)
	public const int SYS_KEY_BUTTON_MOVE = 0x00000300;	// scr_hensu[768+chr]: skill position per character
	public const int SYS_KEY_BUTTON_MOVE_END = 0x00000400;	// b:(1<<10)
	public const int SYS_TOUCH_MAX = 32;	// touch events buffered per frame (sys_touch_on_buff[2,SYS_TOUCH_MAX,3])

	// sector widths out of 4096, straight + diagonal = 1024 (607 / 417 as in dim_key_move_ctrl)
	public const int E_DIR_4DIR = 607;
	public const int E_DIR_8DIR = 417;

	public const int BFIXED = 4096;
	public const float PI = 3.14159265f;

	// tilt keys
	public const int cCKEY_UP = 0x01;
	public const int cCKEY_DOWN = 0x08;
	public const int cCKEY_RIGHT = 0x40;
	public const int cCKEY_LEFT = 0x80;

	// joy masks: _KEY_DIR_x = 1L << KEY_DIR_x; SOFT1 is key 8 (back button), SELECT key 10 (tap)
	public const long DEF_KEY_MOVE = 0x00C9L;	// UP | DOWN | RIGHT | LEFT
	public const long _KEY_DIR_SOFT1 = 0x0100L;
	public const long _KEY_DIR_SELECT = 0x0400L;
	public const long _KEY_DIR_SC_UP = 0x1000L;
	public const long _KEY_DIR_SC_DN = 0x2000L;
	public const long _KEY_DIR_0 = 0x4000L;
	public const long _KEY_DIR_1 = 0x8000L;
	public const long _KEY_DIR_2 = 0x10000L;
	public const long _KEY_DIR_3 = 0x20000L;
	public const long _KEY_DIR_4 = 0x40000L;
	public const long _KEY_DIR_5 = 0x80000L;
	public const long _KEY_DIR_6 = 0x100000L;
	public const long _KEY_DIR_8 = 0x400000L;
	public const long _KEY_DIR_9 = 0x800000L;
	public const long _KEY_DIR_14 = 0x10000000L;
	public const long _KEY_DIR_15 = 0x20000000L;
	public const long _KEY_DIR_17 = 0x80000000L;
	public const long _KEY_DIR_21 = 0x800000000L;
	public const long _KEY_DIR_MENU = 0x400000000000L;
	public const long _KEY_DIR_NUM = 0x3FFFFFFFC000L;	// KEY_DIR_0..KEY_DIR_31
	public const long _KEY_DIR_ANA_ALL2 = 0x8000000000000L;
	public const long _KEY_DIR_ANA_ALL3 = 0x10000000000000L;
	public const long _KEY_DIR_ANA_ALL4 = 0x20000000000000L;

	// key number (0 .. KEY_DIR_MAX-1) -> joy bit
	public static readonly long[] key_idx_flg_tbl = {
		0x1L, 0x2L, 0x4L, 0x8L, 0x10L, 0x20L, 0x40L, 0x80L,
		0x100L, 0x200L, 0x400L, 0x800L, 0x1000L, 0x2000L, 0x4000L, 0x8000L,
		0x10000L, 0x20000L, 0x40000L, 0x80000L, 0x100000L, 0x200000L, 0x400000L, 0x800000L,
		0x1000000L, 0x2000000L, 0x4000000L, 0x8000000L, 0x10000000L, 0x20000000L, 0x40000000L, 0x80000000L,
		0x100000000L, 0x200000000L, 0x400000000L, 0x800000000L, 0x1000000000L, 0x2000000000L, 0x4000000000L, 0x8000000000L,
		0x10000000000L, 0x20000000000L, 0x40000000000L, 0x80000000000L, 0x100000000000L, 0x200000000000L, 0x400000000000L, 0x800000000000L,
		0x1000000000000L, 0x2000000000000L, 0x4000000000000L, 0x8000000000000L, 0x10000000000000L, 0x20000000000000L, 0x40000000000000L, 0x80000000000000L,
	};
}
