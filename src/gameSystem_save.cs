using System;
using System.IO;

public partial class gameSystem {

	// Save records: record n is the file savedata<n> under mem_path, read and written whole by
	// getRecord/setRecord. 0 sys_save, 2-5 slots 0-3 (5 the quick save), 6 kakin_hensu, 7-8 slots 4-5.

	// レコードストアの準備
	// Record 0 is made on the first start, so a store that cannot be written stops the boot here.
	void _initRecordStore(GameLib app)
	{
		sbyte[] buf;
		if (File.Exists(mem_path + string.Format("savedata{0}", 0))) {
			return;
		}
		buf = new sbyte[app.sys_save.Length];
		if (setRecord(app, 0, buf, buf.Length) < 0) {
			shared_data.err_code = 1;
		}
	}

	// buf[ofs..ofs+len) を rec 番に書き込む　戻り値：書いたバイト数、失敗は -1
	int data_idx_save(GameLib app, sbyte[] buf, int rec, int ofs, int len)
	{
		sbyte[] tmp = buf;
		if (ofs != 0) {
			tmp = new sbyte[len];
			data_move_byte2byte(tmp, buf, 0, ofs, len);
		}
		return setRecord(app, rec, tmp, len);
	}

	// rec 番を buf の先頭から len バイトまで読む　戻り値：読んだバイト数、無い時は -1
	int data_idx_load(GameLib app, sbyte[] buf, int rec, int len)
	{
		return getRecord(app, rec, buf, len);
	}

	// short 配列 buf[ofs..ofs+cnt) をリトルエンディアンで rec 番に書き込む
	int data_idx_save_short(GameLib app, short[] buf, int rec, int ofs, int cnt)
	{
		sbyte[] tmp = new sbyte[cnt * 2];
		data_move_short2byte(tmp, buf, 0, ofs, cnt);
		return setRecord(app, rec, tmp, cnt * 2);
	}

	// rec 番を byte_len バイトまで読み、buf の先頭から short で戻す
	int data_idx_load_short(GameLib app, short[] buf, int rec, int byte_len)
	{
		sbyte[] tmp = new sbyte[byte_len];
		int ret = getRecord(app, rec, tmp, byte_len);
		if (ret > 0) {
			data_move_byte2short(buf, tmp, 0, 0, ret / 2);
		}
		return ret;
	}
}
