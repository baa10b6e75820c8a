/*
 * Plain data holder for tilt-key state: per-axis current, base, movement and normal angles, key
 * position with its previous value and speed, two power values and two asobi counters. It has no
 * methods, so other code reads and writes the public fields directly. The constructor starts every
 * one of them at zero.
 */
using UnityEngine;

public partial class gameSystem{
	// 傾きキーのワーク (sys_katamuki_init / sys_katamui_sensor_ctrl)
	public class KATAMUKI_KEY_WORK{
		public int now_degx;
		public int now_degy;
		public int now_degz;
		public int base_degx;
		public int base_degy;
		public int base_degz;
		public int mv_degx;
		public int mv_degy;
		public int mv_degz;
		public int nor_degx;
		public int nor_degy;
		public int nor_degz;
		public int _katamuki_key;
		public Vector3 _katamuki_key_pos;
		public Vector3 _katamuki_key_pos_old;
		public Vector3 _katamuki_key_move_spd;
		public short _katamuki_power_right_left;
		public short _katamuki_power_up_down;
		public int _key_asobix;
		public int _key_asobiy;
		public KATAMUKI_KEY_WORK(){
			now_degx = now_degy = now_degz = 0;
			base_degx = base_degy = base_degz = 0;
			mv_degx = mv_degy = mv_degz = 0;
			nor_degx = nor_degy = nor_degz = 0;
			_katamuki_key = 0;
			// Chained assignment is fine here because Vector3 is a struct, so each field gets its
			// own zero value.
			_katamuki_key_pos = _katamuki_key_pos_old = _katamuki_key_move_spd = Vector3.zero;
			_katamuki_power_right_left = _katamuki_power_up_down = 0;
			_key_asobix = _key_asobiy = 0;
		}
	}
}
