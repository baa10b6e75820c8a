/*
 * Turns device tilt readings into direction key bits and turns touches on an on-screen analog pad
 * into direction flags. It merges the pad flags with other key input into per-frame held and
 * trigger masks, and keeps the state for three drag areas. key_ctrl runs each frame: it rebuilds
 * the soft-label flags, runs the tilt step, starts gameWork.key from
 * shared_data.analog_key_dir_flg, ORs in sys_key_ctrl output, then runs _key_set followed by
 * _key_make. The tilt step, sys_katamui_sensor_ctrl, first captures a base orientation over a
 * countdown of calls and afterwards compares each reading with that base. Tilt results stay in
 * _katamuki_key_work, and the back and menu handlers queue triggers that _key_make consumes.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
#region sys_katamuki_init
	/// <summary>
	/// Resets tilt state and stores the two dead-zone thresholds: asobix is tested against the
	/// left/right offset and asobiy against the up/down offset in sys_katamui_sensor_ctrl.
	/// </summary>
	public void sys_katamuki_init(int asobix, int asobiy)
	{
		int	i = 0;

		// A value of 9999 in _sys_katamuki.x is the marker that sys_katamui_sensor_ctrl tests, so
		// the next processed reading becomes the base; init_wait sets how many calls keep
		// recapturing it.
		_sys_katamuki.x = 9999;
		_sys_katamuki.init_wait = 10;
		while( _sys_katamuki.x == 9999 && i < 5000 ) ++i;
		_katamuki_key_work.now_degx = _katamuki_key_work.now_degy = _katamuki_key_work.now_degz = 0;
		_katamuki_key_work.base_degx = _katamuki_key_work.base_degy = _katamuki_key_work.base_degz = 0;
		_katamuki_key_work.mv_degx = _katamuki_key_work.mv_degy = _katamuki_key_work.mv_degz = 0;
		_katamuki_key_work._katamuki_key    = 0;

		_katamuki_key_work._key_asobix = asobix;
		_katamuki_key_work._key_asobiy = asobiy;
		_katamuki_key_work._katamuki_key_pos.x =  _katamuki_key_work._katamuki_key_pos.y =  _katamuki_key_work._katamuki_key_pos.z = 9999;
		_katamuki_key_work._katamuki_key_pos_old.x =  _katamuki_key_work._katamuki_key_pos_old.y =  _katamuki_key_work._katamuki_key_pos_old.z = 9999;
		_katamuki_key_work._katamuki_key_move_spd.x =  _katamuki_key_work._katamuki_key_move_spd.y = _katamuki_key_work._katamuki_key_move_spd.z = 0;
		_katamuki_key_work._katamuki_power_right_left = 0;
		_katamuki_key_work._katamuki_power_up_down = 0;
		// Runs one sensor step at once; if sensor_data_in is still 0 it only clears the tilt key
		// and returns.
		sys_katamui_sensor_ctrl();
	}
#endregion
#region line_rad_get

	// 角度の算出
	public float line_rad_get( int sx, int sy, int ex, int ey )
	{
		// Only ex-sx and ey reach Mathf.Atan2, with the x difference as the first argument;
		// callers pass 0 for sx and sy, so this gives the angle of (ex, ey) measured from the ey
		// axis, in radians from -π to π.
		return Mathf.Atan2( ex-sx, ey );
	}

    
#endregion
#region sys_katamuki_deg_calc
	/// <summary>
	/// Components are scaled by 1000 and truncated to int; each output is an Atan2 result scaled by
	/// 180/PI, truncated to Int16, raised by 180 and folded to 0..359. Example for degxyz[1]: x=1,
	/// z=0 gives atan2(1000,0) = 90, so 270.
	/// </summary>
	public void sys_katamuki_deg_calc( gameSystem.KATAMUKI katamuki, Int16[] degxyz )
    {
        int x = (int)(katamuki.x * 1000), y = (int)(katamuki.y * 1000), z = (int)(katamuki.z * 1000);
        int ys, zs, xs;
		if( x < 0  ) xs = -1; else xs = 1;
		if( y < 0  ) ys = -1; else ys = 1;
		if( z < 0  ) zs = -1; else zs = 1;
        // The second argument is the length of (x, z) carrying y's sign. Example: x=0.5, y=-0.5,
        // z=0 gives atan2(500,-500) = 135, so 315.
        degxyz[0] = (Int16)(line_rad_get( 0, 0, x, ( int)( ys * Mathf.Sqrt( x * x + z* z ) ) ) * 180 / PI);
        degxyz[0] += 180;
        while( degxyz[0] < 0 ) degxyz[0] += 360;
        // After +180 the value lies in 0..360, and %360 folds exactly 360 back to 0.
        degxyz[0] %= 360;
        degxyz[1] = (Int16)(line_rad_get( 0, 0, x, z ) * 180 / PI);
        degxyz[1] += 180;
        while( degxyz[1] < 0 ) degxyz[1] += 360;
        degxyz[1] %= 360;
        degxyz[2] = (Int16)(line_rad_get( 0, 0, z, y) * 180 / PI);
        degxyz[2] += 180;
        while( degxyz[2] < 0 ) degxyz[2] += 360;
        degxyz[2] %= 360;
    }
#endregion
#region sys_katamuki_deg_calc2
	/// <summary>
	/// Matches sys_katamuki_deg_calc except that degxyz[0] uses the plain x/y pair;
	/// sys_katamui_sensor_ctrl stores its output in nor_degx..nor_degz.
	/// </summary>
	public void sys_katamuki_deg_calc2( gameSystem.KATAMUKI katamuki, Int16[] degxyz )
    {
        int x = (int)(katamuki.x * 1000), y = (int)(katamuki.y * 1000), z = (int)(katamuki.z * 1000);
        int ys, zs, xs;
		if( x < 0  ) xs = -1; else xs = 1;
		if( y < 0  ) ys = -1; else ys = 1;
		if( z < 0  ) zs = -1; else zs = 1;
        degxyz[0] = (Int16)(line_rad_get( 0, 0, x, y ) * 180 / PI);
        degxyz[0] += 180;
        while( degxyz[0] < 0 ) degxyz[0] += 360;
        degxyz[0] %= 360;
        degxyz[1] = (Int16)(line_rad_get( 0, 0, x, z ) * 180 / PI);
        degxyz[1] += 180;
        while( degxyz[1] < 0 ) degxyz[1] = 360;
        degxyz[1] %= 360;
        degxyz[2] = (Int16)(line_rad_get( 0, 0, z, y ) * 180 / PI);
        degxyz[2] += 180;
        while( degxyz[2] < 0 ) degxyz[2] += 360;
        degxyz[2] %= 360;
    }
#endregion
#region sys_katamuki_nor_deg_calc
	/// <summary>
	/// Performs the same steps as sys_katamuki_nor_deg_calc's sibling sys_katamuki_deg_calc2, axis
	/// for axis.
	/// </summary>
	public void sys_katamuki_nor_deg_calc( gameSystem.KATAMUKI katamuki, Int16[] degxyz )
    {
        int x = (int)(katamuki.x * 1000), y = (int)(katamuki.y * 1000), z = (int)(katamuki.z * 1000);
        int ys, zs, xs;
		if( x < 0  ) xs = -1; else xs = 1;
		if( y < 0  ) ys = -1; else ys = 1;
		if( z < 0  ) zs = -1; else zs = 1;
        degxyz[0] = (Int16)(line_rad_get( 0, 0, x, y ) * 180 / PI);
        degxyz[0] += 180;
        while( degxyz[0] < 0 ) degxyz[0] += 360;
        degxyz[0] %= 360;
        degxyz[1] = (Int16)(line_rad_get( 0, 0, x, z ) * 180 / PI);
        degxyz[1] += 180;
        while( degxyz[1] < 0 ) degxyz[1] += 360;
        degxyz[1] %= 360;
        degxyz[2] = (Int16)(line_rad_get( 0, 0, z, y ) * 180 / PI);
        degxyz[2] += 180;
        while( degxyz[2] < 0 ) degxyz[2] += 360;
        degxyz[2] %= 360;
    }
#endregion
#region deg_ofs_calc
/**
 * @desc 角度差分算出 +-0～just 0～180~0
 */
	public int deg_ofs_calc( int sdeg, int ddeg )
	{
		int rd1, rd2;
		if( sdeg > ddeg )
		{
			rd1 = sdeg-ddeg;		// 現在値が限界値以上時
			rd2 = 360-sdeg+ddeg;	// 現在値が限界値以上時
			if( rd1 < rd2 )
			{
				return -rd1;
			}
			else
			{
				return rd2;
			}
		}
		else
		{
			rd1 = sdeg+360-ddeg;		// 限界値が現在値以上時
			rd2 = ddeg-sdeg;			// 限界値が現在値以上時
			if( rd1 < rd2 )
			{
				return -rd1;
			}
			else
			{
				return rd2;
			}
		}
	}
#endregion
#region abs_deg_ofs_calc
/**
 * @desc 絶対角度差分算出 0～180~0
 */
	public int abs_deg_ofs_calc( int sdeg, int ddeg )
	{
		int rd1, rd2;
		if( sdeg > ddeg )
		{
			rd1 = sdeg-ddeg;		// 現在値が限界値以上時
			rd2 = 360-sdeg+ddeg;	// 現在値が限界値以上時
			if( rd1 < rd2 )
			{
				if( rd1 < 0 ) return -rd1;
				return rd1;
			}
			else
			{
				if( rd2 < 0 ) return -rd2;
				return rd2;
			}
		}
		else
		{
			rd1 = sdeg+360-ddeg;		// 限界値が現在値以上時
			rd2 = ddeg-sdeg;			// 限界値が現在値以上時
			if( rd1 < rd2 )
			{
				if( rd1 < 0 ) return -rd1;
				return rd1;
			}
			else
			{
				if( rd2 < 0 ) return -rd2;
				return rd2;
			}
		}
	}
#endregion
#region sys_katamuki_deg_init
	/// <summary>
	/// Clearing sensor_data_in makes the sensor step do nothing until new data sets it again; the
	/// 9999 marker and the countdown of 10 restart base capture.
	/// </summary>
	public void sys_katamuki_deg_init()
	{
		sensor_data_in = 0;
		_sys_katamuki.x = 9999;
		_sys_katamuki.init_wait = 10;
	}
#endregion
#region sys_katamui_sensor_init_chk
	/// <summary>
	/// Returns 1 while base capture is still counting down and 0 once tilt keys can be produced.
	/// </summary>
	public int sys_katamui_sensor_init_chk()
	{
		if( _sys_katamuki.init_wait > 0 )
		{
			return 1;
		}
		return 0;
	}
#endregion
#region chk_sensor_deg
	/// <summary>
	/// Returns 1 only when degx is within 90 of zero, degy is at most KEY_DIR_31 or at least 295,
	/// and degz lies between KEY_DIR_16 and 70.
	/// </summary>
	public int chk_sensor_deg( int degx, int degy, int degz )
	{
		if( degx <= 90 || degx >= 270 )
		{
			if( degy <= KEY_DIR_31 || degy >= 295 )
			{
				if( degz >= KEY_DIR_16 && degz <= 70 ) return 1;
			}
		}
		return 0;
	}
#endregion
#region sys_katamui_sensor_ctrl
	public void sys_katamui_sensor_ctrl()
	{
		int degx, degy, degz, kx, ke, i;
		Int16[]	updegxyz = new Int16[3];
		// The key is cleared on every call, so a call with no sensor data, or a call during
		// capture, yields no tilt key.
		_katamuki_key_work._katamuki_key = 0;

		if( sensor_data_in == 0 )
		{
			return;
		}

		// During capture, base and now are both taken from the same live reading, so every offset
		// starts at zero; copying _sys_now_katamuki replaces the 9999 marker with that reading.
		if( _sys_katamuki.x == 9999 || _sys_katamuki.init_wait > 0 )
		{
			_sys_katamuki = _sys_now_katamuki;
			sys_katamuki_deg_calc( _sys_katamuki, updegxyz );
			_katamuki_key_work.base_degx = updegxyz[0];
			_katamuki_key_work.base_degy = updegxyz[1];
			_katamuki_key_work.base_degz = updegxyz[2];

			sys_katamuki_deg_calc( _sys_now_katamuki, updegxyz );
			_katamuki_key_work.now_degx = updegxyz[0];
			_katamuki_key_work.now_degy = updegxyz[1];
			_katamuki_key_work.now_degz = updegxyz[2];
			_katamuki_key_work.mv_degx  = _katamuki_key_work.now_degx;
			_katamuki_key_work.mv_degy  = _katamuki_key_work.now_degy;
			_katamuki_key_work.mv_degz  = _katamuki_key_work.now_degz;
			sys_katamuki_deg_calc2( _sys_now_katamuki, updegxyz );
			_katamuki_key_work.nor_degx = updegxyz[0];
			_katamuki_key_work.nor_degy = updegxyz[1];
			_katamuki_key_work.nor_degz = updegxyz[2];

			chk_sensor_deg( _katamuki_key_work.nor_degx, _katamuki_key_work.nor_degy, _katamuki_key_work.nor_degz );
		}

		// The call that brings init_wait down to 0 still produces no key. With init_wait=10, ten
		// calls capture the base and the eleventh is the first one evaluated.
		if(_sys_katamuki.init_wait > 0)
		{
			_sys_katamuki.init_wait -= 1;
		}
		else if(_sys_katamuki.x != 9999)
		{
			sys_katamuki_deg_calc(_sys_now_katamuki, updegxyz);
			_katamuki_key_work.now_degx = updegxyz[0];
			_katamuki_key_work.now_degy = updegxyz[1];
			_katamuki_key_work.now_degz = updegxyz[2];
			// kx and ke keep the sign of the offset to pick a direction, while degx, degy and degz
			// become magnitudes. Example: base_degz=180 and now_degz=200 give
			// deg_ofs_calc(200,180) = -20, so ke<0.
			degx = kx = deg_ofs_calc(_katamuki_key_work.now_degx, _katamuki_key_work.base_degx);
			degy = deg_ofs_calc(_katamuki_key_work.now_degy, _katamuki_key_work.base_degy);
			degz = ke = deg_ofs_calc(_katamuki_key_work.now_degz, _katamuki_key_work.base_degz);


			if(degx < 0) degx *= -1;
			if(degy < 0) degy *= -1;
			if(degz < 0) degz *= -1;
			_katamuki_key_work._katamuki_key  = 0;

			// Up or down is set only once the z offset reaches _key_asobiy; a negative ke sets
			// cCKEY_UP, otherwise cCKEY_DOWN is set.
			if(degz >= _katamuki_key_work._key_asobiy)
			{
				if(ke < 0)
				{
					 _katamuki_key_work._katamuki_key |= cCKEY_UP;
				}
				else
				{
					 _katamuki_key_work._katamuki_key |= cCKEY_DOWN;
				}
				{
					if(ke < 0)
					{
						 _katamuki_key_work._katamuki_key |= cCKEY_UP;
					}
					else
					{
						 _katamuki_key_work._katamuki_key |= cCKEY_DOWN;
					}
				}
				// The power fields change only when their threshold is reached, so otherwise they
				// keep their last value.
				_katamuki_key_work._katamuki_power_up_down = (Int16)degz;
			}

			// When up or down is already set, the left/right threshold is scaled by
			// KEY_ALL_WORK_IDX/100; multiplying before dividing keeps the integer precision.
			i = _katamuki_key_work._key_asobix;
			if((_katamuki_key_work._katamuki_key & (cCKEY_UP | cCKEY_DOWN)) != 0)
			{
				i = i * KEY_ALL_WORK_IDX / 100;
			}
			if(degx >= i)
			{
				// A negative kx, meaning now_degx has risen above base_degx, sets cCKEY_RIGHT.
				if(kx < 0)
				{
					 _katamuki_key_work._katamuki_key |= cCKEY_RIGHT;
				}
				else
				{
					 _katamuki_key_work._katamuki_key |= cCKEY_LEFT;
				}
				_katamuki_key_work._katamuki_power_right_left = (Int16)degx;
			}
		}
		else
		{
			_katamuki_key_work._katamuki_key = 0;
		}
	}
#endregion




#region sys_button_set
	/// <summary>
	/// Down and all-down events on keys KEY_DIR_ANA_ALL..KEY_DIR_ANA_ALL4 copy that key's move slot
	/// 2 position into the gauge entry numbered by the key's offset from KEY_DIR_ANA_ALL. Move and
	/// up events change nothing except clearing gameWork.msg.
	/// </summary>
	public void key_on_proc( int key_idx, int key_mode )
	{
		int	idx, gage=0;

		gameWork.msg = string.Empty;

		idx = 0;
		// ＋ボタン登録
		switch( key_mode )
		{
		case	KEY_EVENT_ON_DOWN:
			if( key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4 )
			{
				idx  = 1;
				gage = key_idx - KEY_DIR_ANA_ALL;
			}
			break;
		case	KEY_EVENT_ON_MOVE:
		case	KEY_EVENT_ON_UP:
			break;
		case	KEY_EVENT_ON_ALL_DOWN:
			if( key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4 )
			{
				idx  = 1;
				gage = key_idx - KEY_DIR_ANA_ALL;
			}
			break;
		}
		if( idx != 0 )
		{
			shared_data.analog_gage_x_w[gage] = (int)sys_button_set_move[key_idx,2,0];
			shared_data.analog_gage_y_w[gage] = (int)sys_button_set_move[key_idx,2,1];
		}
	}
	public void key_on_proc_menu( int key_idx, int key_mode )
	{
	}
#endregion
#region key_on_proc_ana
	/// <summary>
	/// Maps a touch on an analog pad button to direction bits: a down event reads position slot 0
	/// and an all-down event reads slot 2. Move and up events clear the analog flags and do nothing
	/// more, because idx stays 0.
	/// </summary>
	public void key_on_proc_ana( int key_idx, int key_mode )
	{
		int		idx = 0, heat, iax, iay, dx, dy, deg, os, ofs=0, dax=1, day=1;
		long	key = 0;


		idx = 0;
		// 通常モニター
		switch( key_mode )
		{
		case	KEY_EVENT_ON_DOWN:
			idx  = 1;
			ofs  = 0;
			break;
		case	KEY_EVENT_ON_MOVE:
		case	KEY_EVENT_ON_UP:
			shared_data.analog_key_dir_flg = 0;
			shared_data.analog_key_dir_flg_old = 0;
			shared_data.analog_key_dir_idx_old = 0;
			break;
		case	KEY_EVENT_ON_ALL_DOWN:
			idx  = 2;
			ofs  = 2;
			break;
		}
		if( idx != 0 )
		{
			// 全方向
			iax = (int)( sys_button_key[key_idx,KEY_INFO_X] - sys_button_key[key_idx,KEY_INFO_DISP_WIDTH]
			           + (sys_button_key[key_idx,KEY_INFO_WIDTH] + sys_button_key[key_idx,KEY_INFO_DISP_WIDTH]) / 2 );
			iay = (int)( sys_button_key[key_idx,KEY_INFO_Y] - sys_button_key[key_idx,KEY_INFO_DISP_HEIGHT]
			           + (sys_button_key[key_idx,KEY_INFO_HEIGHT] + sys_button_key[key_idx,KEY_INFO_DISP_HEIGHT]) / 2 );

			dx = sys_button_set_move[key_idx,ofs,0] - iax;
			if( dx < 0 ) dx *= -1;
			dy = sys_button_set_move[key_idx,ofs,1] - iay;
			if( dy < 0 ) dy *= -1;
			heat = (int)Mathf.Sqrt( dx * dx + dy * dy );

			// A touch farther than KEY_INFO_WIDTH from the centre goes to the else branch, which
			// clears every direction flag.
			if( heat >= 0 && heat <= sys_button_key[key_idx,KEY_INFO_WIDTH] )
			{
				key = 0;
				os = 8;
				// Inside the dead zone (KEY_DIR_6 when japan is set, otherwise KEY_DIR_8), the
				// previous old_key is published again and old_key is reset, so the last direction
				// carries over for that call.
				heat = get_distance( iax, iay, sys_button_set_move[key_idx,ofs,0], sys_button_set_move[key_idx,ofs,1] );
				if( japan )
				{
					if( heat < KEY_DIR_6 )
					{
						shared_data.analog_key_dir_flg = old_key;
						shared_data.analog_key_dir_flg_old = old_key;
						old_key = 0;
						return;
					}
				}
				else
				{
					if( heat < KEY_DIR_8 )
					{
						shared_data.analog_key_dir_flg = old_key;
						shared_data.analog_key_dir_flg_old = old_key;
						old_key = 0;
						return;
					}
				}
				// The raw angle is kept in shared_data.key_deg before being shifted for sector
				// lookup.
				deg = search_deg4096( iax, iay,
					sys_button_set_move[key_idx,ofs,0], sys_button_set_move[key_idx,ofs,1] );
				shared_data.key_deg = deg;
				gameWork.key_dis = 1000;
				if( os == 4 )
				{
					deg += 4096 / os / 2;
					while( deg < 0 ) deg += 4096;
					while( deg >= 4096 ) deg -= 4096;

					heat = deg % (4096 / os);
					deg /= 4096 / os;
					if( os == 4 )
					{
						deg *= 2;
					}
					switch( deg )
					{
					case 0:
	 					key |= 64;
						break;
					case 1:
		 				key |= 64 | 8;
						break;
					case 2:
		 				key |= 8;
						break;
					case 3:
		 				key |= 128 | 8;
						break;
					case 4:
		 				key |= 128;
						break;
					case 5:
		 				key |= 128 | 1;
						break;
					case 6:
		 				key |= 1;
						break;
					case 7:
		 				key |= 64 | 1;
						break;
					}
				}
				else
				{
					// The shift by day/2 centres the first sector on zero. From there, sectors
					// alternate day wide and dax wide, giving in order 64, 64|8, 8, 128|8, 128,
					// 128|1, 1, and finally 64|1 for anything beyond.
					dax = E_DIR_8DIR;
					day = E_DIR_4DIR;
					deg += day / 2;
					while( deg < 0 ) deg += 4096;
					while( deg >= 4096 ) deg -= 4096;
					if( deg < day )
					{
	 					key |= 64;
					}
					else if( deg < day + dax )
					{
		 				key |= 64 | 8;
					}
					else if( deg < day + dax + day )
					{
		 				key |= 8;
					}
					else if( deg < day + dax + day + dax )
					{
		 				key |= 128 | 8;
					}
					else if( deg < day + dax + day + dax + day )
					{
		 				key |= 128;
					}
					else if( deg < day + dax + day + dax + day + dax )
					{
		 				key |= 128 | 1;
					}
					else if( deg < day + dax + day + dax + day + dax + day )
					{
		 				key |= 1;
					}
					else
					{
		 				key |= 64 | 1;
					}
				}
				// old_key keeps the newest direction so that the dead-zone branch can repeat it.
				old_key = key;
				shared_data.analog_key_dir_flg = key;
				shared_data.analog_key_dir_flg_old = key;
				shared_data.analog_key_dir_idx_old = deg;
			}
			else
			{
				if( shared_data.analog_key_dir_idx_old != -1 )
				{
					shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
				}
				// A touch outside the pad sets analog_key_dir_idx_old to -1 and clears all
				// direction flags.
				old_key = 0;
				shared_data.analog_key_dir_idx_old = -1;
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
			}
		}
	}
#endregion
#region last_move_chk
	/// <summary>
	/// Returns 1 if any active tracked pointer (old_mv_x[i] != -1) has its old_mv_x2/old_mv_y2
	/// point in the half-open box [sx,ex)×[sy,ey), and 0 otherwise.
	/// </summary>
	int last_move_chk( int sx, int sy, int ex, int ey)
	{
		int	i, flg = 0;

		for( i = 0; i < 3; ++i )
		{
			if( old_mv_x[i] != -1 )
			{
				if( sx <= old_mv_x2[i] && ex > old_mv_x2[i] )
				{
					if( sy <= old_mv_y2[i] && ey > old_mv_y2[i] )
					{
						return 1;
					}
				}
			}
		}
		return flg;
	}
#endregion

#region getPointerId
	/// <summary>
	/// Matches (x,y) to one of three pointer slots and returns the first active slot within
	/// ofs+ofs_add on both axes. Example: a slot at (100,100) with touch (110,105), ofs=5 and
	/// ofs_add=5 matches because 10≤10 and 5≤10. The point (0,0) returns -1.
	/// </summary>
	int getPointerId( int x, int y, int ofs, int ofs_add)
	{
		int	i, hx, hy, dat, lastdat=9999, lastidk=-1, freeidk=-1;

		if( x == 0 && y == 0 ) return -1;

		for( i = 0; i < 3; ++i )
		{

			if( old_mv_x[i] == -1 )
			{
				if( freeidk == -1 )
				{
					freeidk = i;
				}
			}
			else
			{
				if( (hx = ( old_mv_x[i] - x) ) < 0 ) hx *= -1;
				if( (hy = ( old_mv_y[i] - y) ) < 0 ) hy *= -1;
				if( hx <= (ofs + ofs_add) && hy <= (ofs + ofs_add) ) return i;
				dat = hx+hy;
				if( lastdat > dat )
				{
					lastidk = i;
					lastdat =  dat;
				}
			}
		}
		// With ofs 0 the nearest active slot by |dx|+|dy| is returned, or -1 if none exists.
		// Otherwise the first free slot is preferred, falling back to the nearest slot.
		if( ofs == 0 ) return lastidk;		// 常時移動
		if( freeidk == -1 ) return lastidk;
		return freeidk;
	}
#endregion

/**
 * @desc	入力判定
 */
#region sys_touch_ctrl
	void sys_touch_ctrl()
	{
		int	i;

		old_ev_time ++;
		key_up_down_flg = 0;

		key_ctrl_move_flg = 1;
		// The touch queues are double-buffered: this call replays the buffer filled since the last
		// call, while new events go into the other buffer, whose counts are reset here.
		sys_touch_now_idx = sys_touch_swap;
		sys_touch_swap = ( sys_touch_swap + 1) & 1;	// 切り替え
		sys_touch_on_cnt[sys_touch_swap] = 0;
		sys_touch_off_cnt[sys_touch_swap] = 0;
		in_key_work = out_key_work = 0;
		key_reset_buff_idx = 0;
		// Each entry holds a kind code followed by x and y; kinds 0, 1 and 2 go to
		// sys_key_button_on, _move and _off respectively.
		for( i = 0; i < sys_touch_on_cnt[sys_touch_now_idx]; ++i)
		{
			if( sys_touch_on_buff[sys_touch_now_idx,i,0] == 0 )
			{
				sys_key_button_on(  sys_touch_on_buff[sys_touch_now_idx,i,1], sys_touch_on_buff[sys_touch_now_idx,i,2] ,1 );
			} else if( sys_touch_on_buff[sys_touch_now_idx,i,0] == 1 )
			{
				sys_key_button_move(  sys_touch_on_buff[sys_touch_now_idx,i,1], sys_touch_on_buff[sys_touch_now_idx,i,2] ,1 );
			} else if( sys_touch_on_buff[sys_touch_now_idx,i,0] == 2 )
			{
				sys_key_button_off(  sys_touch_on_buff[sys_touch_now_idx,i,1], sys_touch_on_buff[sys_touch_now_idx,i,2] ,1 );
			}
		}
		// If the move button is placed and no tracked pointer remains inside its rectangle while a
		// direction flag is set, the analog flags and both sys_on_key_buff entries are cleared.
		if( sys_button_key[KEY_DIR_MOVE,KEY_INFO_X] != -1 )
		{
			int	iax, iay, ex, ey, yy;
			iax = (int)sys_button_key[KEY_DIR_MOVE,KEY_INFO_X];
			iay = (int)sys_button_key[KEY_DIR_MOVE,KEY_INFO_Y];
			ex  = iax + (int)sys_button_key[KEY_DIR_MOVE,KEY_INFO_WIDTH];
			ey  = iay + (int)sys_button_key[KEY_DIR_MOVE,KEY_INFO_HEIGHT];
			yy = last_move_chk( iax, iay, ex, ey);
			if( yy == -1 )
			{
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				shared_data.analog_key_dir_idx_old = 0;
				for( i = 0; i < 2; ++i)
				{
					sys_on_key_buff[i] = 0;
				}
			}
			else if( yy == 0 && shared_data.analog_key_dir_flg != 0 )
			{
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				shared_data.analog_key_dir_idx_old = 0;
				for( i = 0; i < 2; ++i)
				{
					sys_on_key_buff[i] = 0;
				}
			}
		}

		key_ctrl_move_flg = 0;
	}
#endregion
#region key_ctrl
	void key_ctrl()
	{
		Int64				inkey, upkey;

		shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];

		// The menu_return and menu_end flags are rebuilt each frame from the two soft-key labels,
		// in Japanese or English; onKeyEventBack reads them.
		gameLibWork.menu_return[0] = gameLibWork.menu_return[1] = gameLibWork.menu_end[0] = gameLibWork.menu_end[1] = 0;
		if( gameLibWork.soft_label[0] != null )
		{
			if( gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる" ) gameLibWork.menu_return[0] = 1;
			if( gameLibWork.soft_label[0] == "Back" || gameLibWork.soft_label[0] == "Leave" ) gameLibWork.menu_return[0] = 1;
			if( gameLibWork.soft_label[0] == "終了" ) gameLibWork.menu_end[0] = 1;
			if( gameLibWork.soft_label[0] == "Exit" ) gameLibWork.menu_end[0] = 1;
		}
		if( gameLibWork.soft_label[1] != null )
		{
			if( gameLibWork.soft_label[1] == "戻る" ) gameLibWork.menu_return[1] = 1;
			if( gameLibWork.soft_label[1] == "Back" ) gameLibWork.menu_return[1] = 1;
			if( gameLibWork.soft_label[1] == "終了" ) gameLibWork.menu_end[1] = 1;
			if( gameLibWork.soft_label[1] == "Exit" ) gameLibWork.menu_end[1] = 1;
		}
		int		idx = sys_key_buff_idx_chg();		// キー送り先切り替え

		// The analog direction is dropped whenever chk_key_req_ana reports 0.
		if( chk_key_req_ana() == 0 )
		{
			shared_data.analog_key_dir_flg = 0;
		}

		sys_katamui_sensor_ctrl();


		gameWork.key = shared_data.analog_key_dir_flg;

		// A return of -1 from sys_key_ctrl wipes the key, trigger and analog state for this frame.
		if( ( inkey = sys_key_ctrl(idx, out upkey )) == -1 )
		{
			shared_data.analog_key_dir_flg = 0;
			gameWork.key = 0;
			gameWork.key_trg = 0;
			gameLibWork.joyTrg = 0;
			gameLibWork.joyNowTrg = 0;

			inkey = upkey = 0;
		}
		gameWork.key |= inkey;
		gameWork.up_key = upkey;

		_key_set(gameLibWork, gameWork.key, gameWork.up_key);
		_key_make(gameLibWork);
		// gameWork.key_trg must be copied after _key_make, because joyTrg is only final at that
		// point.
		gameWork.key_trg = gameLibWork.joyTrg;		// OFF>ONのみ更新

		if(shared_data.not_sel_cnt > 0) shared_data.not_sel_cnt--;

		// Holding any DEF_KEY_MOVE bit clears old_key, so a stale pad direction is not repeated.
		if( (gameLibWork.joy & DEF_KEY_MOVE) != 0 ) old_key = 0;
	}
#endregion

	// キー状態を一時チェック（旧キー設定用）
	public void _key_set( gameSystem.GameLib app, long now_key, long up_key )
	{
		// Saves the previous joy before overwriting it; this must run before _key_make.
		app.joyKeyOld = app.joy;
		app.joy = now_key;
		app.joyOffTrg = up_key;
	}

	// キーの入力状態を更新
	public void _key_make(gameSystem.GameLib app)
	{
		long	qeck = app.joy;
		// This first joyTrg holds the bits newly on against joyOld. Example: joyOld=0101 and
		// joy=0110 give (0011)&0110 = 0010; the value moves into joyNowTrg.
		app.joyTrg = (qeck ^ app.joyOld) & qeck;
		app.joyAdd = qeck | app.joyOld;
		app.joyAddTrg = (app.joyAdd ^ app.joyAddOld) & app.joyAdd;

		backKeyOnFlg = 0;

		// backKeyOnFlg is set only when a back trigger and backKeyPadFlg, which onKeyEventBack
		// sets, both arrived since the last call.
		if( backKeyTrg != 0 && backKeyPadFlg != 0 )
		{
			backKeyOnFlg = 1;
		}
		backKeyPadFlg = 0;

		app.joyNowTrg = app.joyTrg;
		// joyTrg is rebuilt from the released-key bits still held in joy, plus the pending back
		// and menu triggers, which are consumed here.
		app.joyTrg = app.joyOffTrg & app.joy;
		app.joyTrg |= backKeyTrg;
		backKeyTrg = 0;
		app.joyTrg |= menuKeyTrg;
		menuKeyTrg =0;

		// While either not_flip counter is nonzero, all outputs are zero and joy_wait is 2. The
		// next unblocked call drops joy_wait to 1 and is still blanked; the call after that passes
		// input.
		if( gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0)
		{
			app.joyTrg = 0;
			app.joy = 0;
			app.joy_wait = 2;
			app.joyAdd = 0;
			app.joyAddTrg = 0;
			app.joyNowTrg = 0;
		}
		else if(app.joy_wait > 0)
		{
			--app.joy_wait;
			if(app.joy_wait > 0)
			{
				app.joyTrg = 0;
				app.joy = 0;
				app.joyAdd = 0;
				app.joyAddTrg = 0;
				app.joyNowTrg = 0;
			}
		}
		app.joyAddOld = app.joyAdd;
		// joyOld keeps the joy read before blanking, so a key held through a blanked period does
		// not trigger again.
		app.joyOld = qeck;
	}

	// Backキーイベント処理
	public void onKeyEventBack(int mode)
	{
		int		iii = 0;

		if( gameLibWork.menu_return[0] == 1 )
		{
			backKeyTrg |= _KEY_DIR_SOFT1;
			iii = 1;
		} else if( gameLibWork.menu_return[1] == 1 )
		{
			backKeyTrg |= 512;
			iii = 1;
		} else if( gameLibWork.dialogFlg != 0 || gameLibWork.ret_sel_flg != 0 )
		{
			backKeyTrg |= _KEY_DIR_SELECT;
			iii = 1;
		} else if( backKeyChk != 0 )
		{
			backKeyTrg |= backKeyChk;
			backKeyChk = 0;
			iii = 1;
		} else if( mode == 0 )
		{
			int		uuhh = 0;
			if( admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0 )
			{
				backKeyTrg |= _KEY_DIR_SOFT1;
				uuhh = 1;
			}
			if( uuhh == 0 )
			{
				if( gameLibWork.game_end_flg == 0 && back_enable_flg != 0 )
				{
					gameLibWork.game_end_flg = 1;
					gameLibWork.joy_wait = 3;
				}
				else if( gameLibWork.game_end_flg > 2 )
				{
					if( gameLibWork.game_end_flg != 5 )
					{
						gameLibWork.game_end_flg = 4;
						if( gameLibWork.gamPha == 7 )
						{	// デモプレイ
							sys_key_work_init();
							check_dem_key_csr_pos_set( gameLibWork.selNum, -1 );
						}
					}
				}
			}
		}
		// Always set, so the next _key_make can raise backKeyOnFlg from a queued backKeyTrg.
		backKeyPadFlg = 1;
	}

	// Menuキーイベント処理
	public void onKeyEventMenu()
	{
		// Pending menu bits move into menuKeyTrg once; _key_make ORs them into joyTrg and clears
		// them.
		if( shared_data.menuKeyChk != 0 )
		{
			menuKeyTrg |= shared_data.menuKeyChk;
			shared_data.menuKeyChk = 0;
		}
	}
#region drag_area_init
	/// <summary>
	/// Resets all three drag slots, using -1 for unset positions and indices and a default wait of
	/// 5.
	/// </summary>
	public void drag_area_init()
	{
		int	i;
		for( i = 0; i < 3; ++i )
		{
			drag_set_flg[i]   = 0;
			drag_reset_flg[i]  = 0;
			drag_start_x[i] = -1;
			drag_start_y[i] = -1;
			drag_end_x[i] = -1;
			drag_end_y[i] = -1;
			drag_idx[i] = -1;
			drag_mode[i] = 0;
			drag_time[i] = 0;
			drag_key_area_max[i] = 0;
			drag_wait[i] = 5;
			drag_sub_dist_x[i] = 0;
			drag_sub_dist_y[i] = 0;
		}
	}
#endregion
#region drag_area_reset
	public void drag_area_reset()
	{
		int	i;
		for( i = 0; i < 3; ++i )
		{
			// Only marks the slots; drag_area_clr clears them later. A slot re-registered in
			// between escapes clearing, because drag_area_set_sub sets its reset flag back to 0.
			drag_reset_flg[i] = 1;
		}
	}
#endregion
#region drag_area_clr
	/// <summary>
	/// Clears drag state only for slots both set and marked for reset; the area rectangles are left
	/// in place.
	/// </summary>
	public void drag_area_clr()
	{
		int	i;
		for( i = 0; i < 3; ++i )
		{
			if( drag_set_flg[i] == 1 && drag_reset_flg[i] == 1 )
			{
				drag_set_flg[i]   = 0;
				drag_start_x[i] = -1;
				drag_start_y[i] = -1;
				drag_end_x[i] = -1;
				drag_end_y[i] = -1;
				drag_idx[i] = -1;
				drag_mode[i] = 0;
				drag_time[i] = 0;
				drag_key_area_max[i] = 0;
				drag_wait[i] = 5;
				drag_sub_dist_x[i] = 0;
				drag_sub_dist_y[i] = 0;
			}
		}
	}
#endregion
#region drag_ctrl_wait_set
	public void drag_ctrl_wait_set( int drag_id, int wait )
	{
		drag_wait[drag_id] = wait;
	}
#endregion
#region drag_ctrl_start_pos_set
	/// <summary>
	/// Acts only when the slot already has a start. It takes the first touch that just began
	/// (touch_pos_x set, last_touch_pos_x -1), whose index equals drag_idx (not -1) and which lies
	/// strictly inside the area, then offsets the start by ofx and ofy.
	/// </summary>
	public void drag_ctrl_start_pos_set( int drag_id, int ofx, int ofy )
	{
		int	i, x, y, wh, ht;

		if( drag_start_x[drag_id] != -1 )
		{
			x = drag_area_x[drag_id]; y = drag_area_y[drag_id]; wh = drag_area_wh[drag_id]; ht = drag_area_ht[drag_id];
			for( i = 0; i < 3; ++i )
			{
				if( touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1 &&
					( drag_idx[drag_id] == -1 || drag_idx[drag_id] == i ) &&
					( drag_idx[drag_id] != -1 && ( touch_pos_x[i] > x && touch_pos_x[i] < x + wh &&
					touch_pos_y[i] > y && touch_pos_y[i] < y + ht ) ) )
				{
					break;
				}
			}
			if( i < 3 )
			{
				drag_start_x[drag_id] = touch_pos_x[i] + ofx;
				drag_start_y[drag_id] = touch_pos_y[i] + ofy;
				drag_sub_dist_x[drag_id] = 0;
				drag_sub_dist_y[drag_id] = 0;
				if( ofx != 0 || ofy != 0 )
				{
					// If the offset start lies at least 5 from the touch by get_distance, drag
					// mode 1 is set and the absolute offsets are kept.
					if( get_distance( drag_start_x[drag_id], drag_start_y[drag_id], touch_pos_x[i], touch_pos_y[i] ) >= 5 )
					{
						drag_mode[drag_id] = 1;
						drag_sub_dist_x[drag_id] = ofx;
						if( drag_sub_dist_x[drag_id] < 0 ) drag_sub_dist_x[drag_id] *= -1;
						drag_sub_dist_y[drag_id] = ofy;
						if( drag_sub_dist_y[drag_id] < 0 ) drag_sub_dist_y[drag_id] *= -1;
					}
				}
			}
		}
	}
#endregion
#region drag_area_set
	public void drag_area_set( int drag_id, int x, int y, int wh, int ht, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy )
	{
		// Uses one rectangle for both the primary and the secondary area.
		drag_area_set_sub( drag_id, x, y, wh, ht, x, y, wh, ht, key_area_ofx, key_area_ofy, key_area_max, key_area_xlen, key_area_width, key_area_height, key_area_addx, key_area_addy );
	}
	public void drag_area_set_sub( int drag_id, int x, int y, int wh, int ht, int x2, int y2, int wh2, int ht2, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy )
	{
		// Marks the slot set and not pending reset. Positions are shifted by screen_ofx/screen_ofy
		// while sizes are kept as given, and the key-area layout parameters are stored alongside.
		drag_set_flg[drag_id] = 1;
		drag_reset_flg[drag_id] = 0;
		drag_area_x[drag_id] = x + screen_ofx;
		drag_area_y[drag_id] = y + screen_ofy;
		drag_area_wh[drag_id] = wh;
		drag_area_ht[drag_id] = ht;

		drag_area_x2[drag_id] = x2 + screen_ofx;
		drag_area_y2[drag_id] = y2 + screen_ofy;
		drag_area_wh2[drag_id] = wh2;
		drag_area_ht2[drag_id] = ht2;

		drag_key_area_max[drag_id] = key_area_max;		// 最大枚数
		drag_key_area_xlen[drag_id] = key_area_xlen;	// 重なりを考慮した間隔
		drag_key_area_addx[drag_id] = key_area_addx;	// *key_area_max
		drag_key_area_addy[drag_id] = key_area_addy;	// *key_area_max

		drag_key_area_width[drag_id] = key_area_width;	// ボタンの幅
		drag_key_area_height[drag_id] = key_area_height;	// ボタンの高さ

		drag_key_area_ofx[drag_id] = key_area_ofx;
		drag_key_area_ofy[drag_id] = key_area_ofy;
	}
#endregion
}
