/*
 * Draws 2D primitives (lines, outlined and rotated rectangles, arcs, filled wedges, rounded
 * rectangles, stepped gradients and key windows) by unpacking packed RGB colours and passing them
 * to lower-level line, rect and triangle routines. The *Half wrappers turn shared_data.alpha_mode
 * into a flag of 1, 2 or 3 before choosing a routine. appCanvas resets GameLib state, save
 * defaults, random seeds, lighting, platform paths and ad requests, and sets _init_flg to 1, which
 * paint waits for. paint runs once per frame: it rebases the game clock after a suspend, handles
 * the end, pause and error states, draws the frame, masks the screen border, and advances the ad
 * reward and interstitial state machines.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// cut_tbl is read as source x, y, width and height (indexes 0 to 3), which become
    /// drawTex_base's cut arguments. Nothing is drawn unless tex_idx is non-negative and
    /// app.texture_load_flg marks that texture as loaded.
    /// </summary>
    void drawTex_cut(GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg, int[] cut_tbl)
    {
        if (tex_idx >= 0 && app.texture_load_flg[tex_idx] == true)
        {
            // A non-zero center_flg makes (x, y) the centre of the cut rather than its top-left
            // corner. For example, a 64 by 32 cut at x=100, y=50 starts at 68, 34.
            if (center_flg != 0)
            {
                x -= cut_tbl[2] / 2;
                y -= cut_tbl[3] / 2;
            }

            if (clip_flg == 0)
            {
            }

            drawTex_base(app, tex_idx, x, y, 0, alpha_flg,
                cut_tbl[0], cut_tbl[1], cut_tbl[2], cut_tbl[3],
                100);

            // Each cut is flushed straight after it is drawn, so consecutive drawTex_cut calls are
            // not batched together here.
            i3d_flush(app);

            if (clip_flg == 0)
            {
            }
        }
    }

    void drawTex_base(GameLib app, int tex_idx, int x, int y, int z, int alpha_flg, int cut_x, int cut_y, int cut_wh, int cut_ht, int size)
    {

    }

    /// <summary>
    /// The unrotated drawTexPoly is used only when ang and hanten are both zero. Otherwise
    /// drawTexPolyAng receives both values. alpha_mode 0 maps to flag 1, 1 to 2, and any other
    /// value to 3.
    /// </summary>
    void drawTexHalf(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int ang, int hanten)
    {
        if (ang == 0 && hanten == 0)
        {
            if (shared_data.alpha_mode == 0)
            {
                drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
            }
            else if (shared_data.alpha_mode == 1)
            {
                drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
            }
            else
            {
                drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
            }
        }
        else
        {
            if (shared_data.alpha_mode == 0)
            {
                drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 1, ang, hanten);
            }
            else if (shared_data.alpha_mode == 1)
            {
                drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 2, ang, hanten);
            }
            else
            {
                drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 3, ang, hanten);
            }
        }
    }

    /// <summary>
    /// Uses the same alpha_mode to flag mapping as drawTexHalf, but always takes the drawTexNorPoly
    /// path and has no angle or flip arguments.
    /// </summary>
    void drawTexNorHalf(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th)
    {
        if (shared_data.alpha_mode == 0)
        {
            drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
        }
        else if (shared_data.alpha_mode == 1)
        {
            drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
        }
        else
        {
            drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
        }
    }

    void drawTexPoly(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg)
    {

    }

    void drawTexPolyAng(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg, int ang, int hanten)
    {

    }

    void drawTexNorPoly(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg)
    {

    }

    /// <summary>
    /// A zero ang draws the axis-aligned outline through drawRectPoly. Any other angle goes through
    /// drawRectPolyAng. The flag follows alpha_mode as in the other *Half wrappers.
    /// </summary>
    void drawRectHalf(GameLib app, int x, int y, int z, int w, int h, int color, int ang)
    {
        if (ang == 0)
        {
            if (shared_data.alpha_mode == 0)
            {
                drawRectPoly(app, x, y, z, w, h, color, 1);
            }
            else if (shared_data.alpha_mode == 1)
            {
                drawRectPoly(app, x, y, z, w, h, color, 2);
            }
            else
            {
                drawRectPoly(app, x, y, z, w, h, color, 3);
            }
        }
        else
        {
            if (shared_data.alpha_mode == 0)
            {
                drawRectPolyAng(app, x, y, z, w, h, color, 1, ang);
            }
            else if (shared_data.alpha_mode == 1)
            {
                drawRectPolyAng(app, x, y, z, w, h, color, 2, ang);
            }
            else
            {
                drawRectPolyAng(app, x, y, z, w, h, color, 3, ang);
            }
        }
    }
    /// <summary>
    /// Draws the outline as four separate lines, clockwise from (x, y) to (x+w, y+h) with y growing
    /// downward. Nothing is filled.
    /// </summary>
    void drawRectPoly(GameLib app, int x, int y, int z, int w, int h, int color, int flg)
    {
        drawLinePoly(x, y, (x + w), y, z, color, flg);
        drawLinePoly((x + w), y, (x + w), (y + h), z, color, flg);
        drawLinePoly((x + w), (y + h), x, (y + h), z, color, flg);
        drawLinePoly(x, (y + h), x, y, z, color, flg);
    }

    /// <summary>
    /// hen_chk stores the four corners as x,y pairs. The far edge is at y - h, so the rectangle
    /// extends upward from y, and it is rotated about (x + w/2, y - h/2).
    /// </summary>
    void drawRectPolyAng(GameLib app, int x, int y, int z, int w, int h, int color, int flg, int ang)
    {
        int[] hen_chk = new int[8];

        hen_chk[0] = x;
        hen_chk[1] = y;
        hen_chk[2] = x + w;
        hen_chk[3] = y;
        hen_chk[4] = x + w;
        hen_chk[5] = y - h;
        hen_chk[6] = x;
        hen_chk[7] = y - h;

        // A zero angle skips the rotation and draws the corners exactly as built.
        if (ang != 0)
        {
            // The angle is negated and then wrapped into 0..359 by the two loops. For example, 30
            // becomes -30 and then 330, and -400 becomes 400 and then 40.
            ang *= -1;

            for (; ang >= 360; ang -= 360)
            {
            }
            for (; ang < 0; ang += 360)
            {
            }

            // app.e_pos serves as the in/out buffer for spr_rotate2. Each corner is loaded into
            // it, rotated in place, and read back, so e_pos is overwritten by this call.
            app.e_pos[0] = hen_chk[0];
            app.e_pos[1] = hen_chk[1];
            spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
            hen_chk[0] = app.e_pos[0];
            hen_chk[1] = app.e_pos[1];

            app.e_pos[0] = hen_chk[2];
            app.e_pos[1] = hen_chk[3];
            spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
            hen_chk[2] = app.e_pos[0];
            hen_chk[3] = app.e_pos[1];

            app.e_pos[0] = hen_chk[4];
            app.e_pos[1] = hen_chk[5];
            spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
            hen_chk[4] = app.e_pos[0];
            hen_chk[5] = app.e_pos[1];

            app.e_pos[0] = hen_chk[6];
            app.e_pos[1] = hen_chk[7];
            spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
            hen_chk[6] = app.e_pos[0];
            hen_chk[7] = app.e_pos[1];
        }

        // The edges connect corners 0-1-2-3-0, so the corner order in hen_chk must stay a loop
        // around the rectangle.
        drawLinePoly(hen_chk[0], hen_chk[1], hen_chk[2], hen_chk[3], z, color, flg);
        drawLinePoly(hen_chk[2], hen_chk[3], hen_chk[4], hen_chk[5], z, color, flg);
        drawLinePoly(hen_chk[4], hen_chk[5], hen_chk[6], hen_chk[7], z, color, flg);
        drawLinePoly(hen_chk[6], hen_chk[7], hen_chk[0], hen_chk[1], z, color, flg);

    }

    /// <summary>
    /// Maps alpha_mode to flag 1, 2 or 3 and hands the segment to drawLinePoly.
    /// </summary>
    void drawLineHalf(GameLib app, int x, int y, int x2, int y2, int z, int color)
    {
        if (shared_data.alpha_mode == 0)
        {
            drawLinePoly(x, y, x2, y2, z, color, 1);
        }
        else if (shared_data.alpha_mode == 1)
        {
            drawLinePoly(x, y, x2, y2, z, color, 2);
        }
        else
        {
            drawLinePoly(x, y, x2, y2, z, color, 3);
        }
    }

    /// <summary>
    /// color is packed as red above the KEY_DIR_2 shift, green in bits 8 to 15 and blue in the low
    /// byte. The line is drawn with setColor and _drawLine.
    /// </summary>
    void drawLinePoly(int x, int y, int x2, int y2, int z, int color, int flg)
    {
        int r = (int)((color >> gameSystem.KEY_DIR_2) & 0xff);
        int g = (int)((color >> 8) & 0xff);
        int b = (int)(color & 0xff);

        setColor(r, g, b, 0);
        _drawLine(x, y, x2, y2);
    }

    /// <summary>
    /// Maps alpha_mode to a flag and draws an elliptical arc outline from fast_angle to angle_max.
    /// </summary>
    void drawCircleHalf(GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color,
        int fast_angle, int angle_max)
    {
        if (shared_data.alpha_mode == 0)
        {
            drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
        }
        else if (shared_data.alpha_mode == 1)
        {
            drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
        }
        else
        {
            drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
        }
    }

    /// <summary>
    /// Each step joins the point at angle i to the point at i + KEY_DIR_4. Because i may equal
    /// angle_max, the last segment can reach up to one step beyond angle_max. Points are
    /// cos_get/sin_get scaled by the radii and divided by _KEY_DIR_2, then offset by the centre.
    /// </summary>
    void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color,
        int fast_angle, int angle_max, int flg)
    {
        for (int i = fast_angle; i <= angle_max; i += gameSystem.KEY_DIR_4)
        {
            int i2 = i + gameSystem.KEY_DIR_4;

            int x = (int)(cos_get(i) * rx / _KEY_DIR_2);
            int y = (int)(sin_get(i) * ry / _KEY_DIR_2);
            int x2 = (int)(cos_get(i2) * rx / _KEY_DIR_2);
            int y2 = (int)(sin_get(i2) * ry / _KEY_DIR_2);

            drawLinePoly(x + cen_x, y + cen_y, x2 + cen_x, y2 + cen_y, z, color, flg);
        }
    }

    /// <summary>
    /// Maps alpha_mode to a flag and fills an elliptical sector from fast_angle to angle_max.
    /// </summary>
    void fillCircleHalf(GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color,
        int fast_angle, int angle_max)
    {
        if (shared_data.alpha_mode == 0)
        {
            fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
        }
        else if (shared_data.alpha_mode == 1)
        {
            fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
        }
        else
        {
            fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
        }
    }

    /// <summary>
    /// Walks the arc with the same stepping as drawCirclePoly, but fills a triangle from each arc
    /// segment to the centre, producing a pie-slice fill.
    /// </summary>
    void fillCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color,
        int fast_angle, int angle_max, int flg)
    {
        for (int i = fast_angle; i <= angle_max; i += gameSystem.KEY_DIR_4)
        {
            int i2 = i + gameSystem.KEY_DIR_4;

            int x = (int)(cos_get(i) * rx / _KEY_DIR_2);
            int y = (int)(sin_get(i) * ry / _KEY_DIR_2);
            int x2 = (int)(cos_get(i2) * rx / _KEY_DIR_2);
            int y2 = (int)(sin_get(i2) * ry / _KEY_DIR_2);

            fillTrianglePoly(x + cen_x, y + cen_y, x2 + cen_x, y2 + cen_y, cen_x, cen_y, z, color, flg);
        }
    }

    /// <summary>
    /// Fills a sector whose slices blend from col toward col2. Both angles are float and are
    /// truncated to int only when passed to cos_get and sin_get.
    /// </summary>
    void fillCirclePoly2(int rx, int ry, int cen_x, int cen_y, int z, int col, int col2,
        float fast_angle, float angle_max, int flg)
    {
        int x, y, x2, y2;
        float ff, ff2, f3;

        int r = (int)((col >> gameSystem.KEY_DIR_2) & 0xff);
        int g = (int)((col >> 8) & 0xff);
        int b = (int)(col & 0xff);

        int r2 = (int)((col2 >> gameSystem.KEY_DIR_2) & 0xff);
        int g2 = (int)((col2 >> 8) & 0xff);
        int b2 = (int)(col2 & 0xff);

        // Both angles are moved back by 90 before sampling, so the sweep is offset by 90 relative
        // to fillCirclePoly for the same arguments.
        fast_angle -=90f;
        angle_max -=90f;

        // The span is cut into 20 equal slices. Example: 0..180 becomes -90..90 with f3 = 9,
        // giving ff = -90, -81, ... 90, which is 21 passes if float addition lands exactly on 90.
        f3 = (angle_max-fast_angle)/20f;

        int r3, g3, b3;

        int ka = 0;
        for (ff = fast_angle; ff <= angle_max; ff += f3, ka++)
        {
            ff2 = ff + f3;
            // Clamping keeps the final slice from passing angle_max. On the last pass ff2 equals
            // ff, so that triangle has zero width.
            if (ff2 > angle_max)
                ff2 = angle_max;

            // The blend uses the slice counter ka over KEY_DIR_6, not over the slice count. It
            // reaches col2 only when ka equals KEY_DIR_6, and the components are repacked with the
            // same shifts that drawLinePoly unpacks.
            r3 = r+((r2-r)*ka)/KEY_DIR_6;
            g3 = g+((g2-g)*ka)/KEY_DIR_6;
            b3 = b+((b2-b)*ka)/KEY_DIR_6;

            x = (int)(cos_get((int)ff) * rx / _KEY_DIR_2);
            y = (int)(sin_get((int)ff) * ry / _KEY_DIR_2);
            x2 = (int)(cos_get((int)ff2) * rx / _KEY_DIR_2);
            y2 = (int)(sin_get((int)ff2) * ry / _KEY_DIR_2);

            fillTrianglePoly(x + cen_x, y + cen_y, x2 + cen_x, y2 + cen_y, cen_x, cen_y, z, (r3<<gameSystem.KEY_DIR_2)+(g3<<8)+b3, flg);
        }
    }

    /// <summary>
    /// rw and rh are corner diameters and are clamped to w and h, so i and j are the corner radii.
    /// Example: w=100, h=60, rw=rh=20 gives i=j=10. The top strip is 80x10 at (x+10, y), the middle
    /// band is 100x40 at (x, y+10), and the bottom strip is 80x10 at (x+10, y+50).
    /// </summary>
    void fillRoundRectPoly(GameLib app, int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
    {
        int i, j;

        if (rw > w) { rw = w; }
        if (rh > h) { rh = h; }
        i = rw / 2;
        j = rh / 2;

        fillRectPoly(x + i, y, z, (w - rw), j, color, flg);
        fillRectPoly(x, y + j, z, w, (h - rh), color, flg);
        fillRectPoly(x + i, y + h - j, z, (w - rw), j, color, flg);

        // Each quarter circle is centred on an inner corner: 180..269 top-left, 270..359
        // top-right, 0..89 bottom-right, and 90..179 bottom-left. The lower two centres are raised
        // by one pixel (the - 1 term).
        fillCirclePoly(i, j, x + i, y + j, z, color, 180, 269, flg);
        fillCirclePoly(i, j, x + w - i, y + j, z, color, 270, 359, flg);
        fillCirclePoly(i, j, x + w - i, y + h - j - 1, z, color, 0, 89, flg);
        fillCirclePoly(i, j, x + i, y + h - j - 1, z, color, 90, 179, flg);
    }

    void i3d_flush(GameLib app)
    {
    }

    /// <summary>
    /// Besides setting the draw colour, this records it in shared_data.now_col, so other code can
    /// read back the last colour set this way.
    /// </summary>
    void __setColor(GameLib app, int col)
    {
        _setColor(col);
        shared_data.now_col = col;
    }

    void setHutiColor(GameLib app, int col)
    {
        app.huti_col = col;
    }

    void setShadowColor(GameLib app, int col)
    {
        app.shadow_col = col;
    }

    /// <summary>
    /// Draws a top-to-bottom gradient. Each row's colour is interpolated by cnt / (h - 1), and rows
    /// are grouped so fewer _fillRect calls are made. hab is the first row of the pending band and
    /// hab2 is the number of rows in it.
    /// </summary>
    void gradation(GameLib app, int x, int y, int w, int h, int col, int col2)
    {
        int cnt;
        int i2, j2, k2;

        int r = (int)((col >> gameSystem.KEY_DIR_2) & 0xff);
        int g = (int)((col >> 8) & 0xff);
        int b = (int)(col & 0xff);

        int r2 = (int)((col2 >> gameSystem.KEY_DIR_2) & 0xff);
        int g2 = (int)((col2 >> 8) & 0xff);
        int b2 = (int)(col2 & 0xff);

        int col_mem2 = -1;
        int hab, hab2;
        int col_flg = 0;

        hab = 0;
        hab2 = 0;
        k2 = 0;
        j2 = 0;
        i2 = 0;

        for (cnt = 0; cnt < h; cnt++)
        {
            i2 = r + ((r2 - r) * cnt / (h - 1));
            j2 = g + ((g2 - g) * cnt / (h - 1));
            k2 = b + ((b2 - b) * cnt / (h - 1));

            hab2++;
            // col_flg alternates on each colour change. The first change only remembers the
            // colour. The next one fills rows hab..cnt with the remembered colour and starts a new
            // band. Example: with four rows of distinct colours c0..c3, rows 0-1 are filled with
            // c0 and rows 2-3 with c2.
            if (col_mem2 != (i2 << gameSystem.KEY_DIR_2) + (j2 << 8) + k2)
            {
                if (col_flg >= 1)
                {

                    if (col_mem2 != -1)
                    {
                        __setColor(app, col_mem2);
                        _fillRect(x, y + hab, w, hab2);
                    }
                    else
                    {
                        __setColor(app, (i2 << gameSystem.KEY_DIR_2) + (j2 << 8) + k2);
                        _drawLine(x, y, x + w - 1, y);
                    }

                    hab = cnt + 1;
                    hab2 = 0;
                    col_flg = 0;
                }
                else
                {
                    col_flg++;
                }

                col_mem2 = (i2 << gameSystem.KEY_DIR_2) + (j2 << 8) + k2;
            }
        }
        // Rows left over after the last band are filled with the final interpolated colour, so all
        // h rows are covered.
        if (hab2 != 0)
        {
            __setColor(app, (i2 << gameSystem.KEY_DIR_2) + (j2 << 8) + k2);
            _fillRect(x, y + hab, w, hab2);
        }
    }

    /// <summary>
    /// This is the horizontal counterpart of gradation. It steps across w columns, interpolates by
    /// cnt / (w - 1), and fills full-height column bands with the same alternating band logic.
    /// </summary>
    void gradationV(GameLib app, int x, int y, int w, int h, int col, int col2)
    {
        int cnt;
        int i2, j2, k2;

        int r = (int)((col >> gameSystem.KEY_DIR_2) & 0xff);
        int g = (int)((col >> 8) & 0xff);
        int b = (int)(col & 0xff);

        int r2 = (int)((col2 >> gameSystem.KEY_DIR_2) & 0xff);
        int g2 = (int)((col2 >> 8) & 0xff);
        int b2 = (int)(col2 & 0xff);

        int col_mem2 = -1;
        int hab, hab2;
        int col_flg = 0;

        hab = 0;
        hab2 = 0;
        k2 = 0;
        j2 = 0;
        i2 = 0;


        for (cnt = 0; cnt < w; cnt++)
        {
            i2 = r + ((r2 - r) * cnt / (w - 1));
            j2 = g + ((g2 - g) * cnt / (w - 1));
            k2 = b + ((b2 - b) * cnt / (w - 1));

            hab2++;
            if (col_mem2 != (i2 << gameSystem.KEY_DIR_2) + (j2 << 8) + k2)
            {
                if (col_flg >= 1)
                {

                    if (col_mem2 != -1)
                    {
                        __setColor(app, col_mem2);
                        _fillRect(x + hab, y, hab2, h);
                    }
                    else
                    {
                        __setColor(app, (i2 << gameSystem.KEY_DIR_2) + (j2 << 8) + k2);
                        _drawLine(x, y, x, (y + h - 1));
                    }

                    hab = cnt + 1;
                    hab2 = 0;
                    col_flg = 0;
                }
                else
                {
                    col_flg++;
                }

                col_mem2 = (i2 << gameSystem.KEY_DIR_2) + (j2 << 8) + k2;
            }
        }
        // Columns left after the last band are filled with the final colour.
        if (hab2 != 0)
        {
            __setColor(app, (i2 << gameSystem.KEY_DIR_2) + (j2 << 8) + k2);
            _fillRect(x + hab, y, hab2, h);
        }
    }

    /// <summary>
    /// Same as draw_ptn_key but forwards sel, which draws the key in its grey selected style when
    /// non-zero. Both use a 248 by 78 window.
    /// </summary>
    void draw_ptn_key2(GameLib app, string str, int x, int y, int key, int idx, int csr,int sel)
    {
        draw_ptn_key_sub(app, str, x, y, 248, 18+(3*20), key, idx, csr,sel);
    }

    void draw_ptn_key(GameLib app, string str, int x, int y, int key, int idx, int csr)
    {
        draw_ptn_key_sub(app, str, x, y, 248, 18+(3*20), key, idx, csr,0);
    }

    /// <summary>
    /// Draws one key: a window, a label centred at x + w/2, and a key request over the same
    /// rectangle. This makes the drawn area respond to key.
    /// </summary>
    void draw_ptn_key_sub(GameLib app, string str, int x, int y, int w,int h, int key, int idx, int csr,int sel)
    {
        int flg, flg2;
        int trans = 100;

        __setColor(app, 0xffffff);
        setShadowColor(app, 0);

        if (icade_active == true && csr == idx && app.sys_save[gameSystem.KEY_DIR_17] != 0)
        {
            trans = icade_col_par_get();
        }

        // flg2 and flg select the window style. The cursor highlight applies only when csr equals
        // idx and sys_save[KEY_DIR_17] is non-zero. It sets bit 0x4000, style 3 and a yellow
        // colour.
        flg2 = 1;
        flg = 4;
        if (csr == idx && app.sys_save[gameSystem.KEY_DIR_17] != 0)
        {
            flg2 |= 0x4000;
            flg = 3;
            __setColor(app, 0xffff00);
        }
        // sel is checked after the cursor highlight, so a selected key under the cursor ends up
        // grey but keeps the 0x4000 bit as well as 0x8000.
        if(sel!=0){
            flg2 |= 0x8000;
            __setColor(app, 0xB4B4B4);
        }
        window_draw(app, x, y, w, h, flg2, flg, 100);

        // The label font is switched for this string and then set back to KEY_DIR_10, the size
        // appCanvas uses as the default.
        setFont(0, gameSystem.KEY_DIR_18);
        drawString_sub(app, str, x+w/2,y+gameSystem.KEY_DIR_2+2+4, 0x9, gameSystem.KEY_DIR_12);
        setFont(0, gameSystem.KEY_DIR_10);

        // The index tag is set before sys_key_req, so the request registered next carries idx.
        sys_key_req_num_tag(idx, 1);
        sys_key_req(key, x, y, w, h, 1, 2);
    }



    /// <summary>
    /// Must run before paint draws anything. paint returns early while _init_flg is 0, and this
    /// method sets _init_flg to 1 after the seeds and save defaults are written.
    /// </summary>
    public void appCanvas(GameLib app)
    {
        int cnt;
        app.init_flg = 0;
        // Work memory is initialised first, because the fields assigned below live in it.
        app_mem_init(app);
        gctrl_mem_init(app);

        app.offWidth = app._offwidth;
        app.offHeight = app._offheight;
        app.sftKeyChg = -1;
        app.sftKeyNum = 0;
        _setSoftLabel(app, 0, string.Empty);
        app.sftKeyChg2 = -1;
        app.sftKeyNum2 = 0;
        _setSoftLabel(app, 1, string.Empty);
        // All joystick state, including the current, trigger, previous and repeat counters, starts
        // at zero so no input carries over from before start-up.
        app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = 0;
        app.key_stat = 0;
        app.srnd_num = 13;
        // Fixed start values for slot 0 of the four random state arrays. Slot 1 is then seeded
        // from the current millisecond plus one, a value from 1 to 1000.
        app.srnd_x[0] = 123456789;
        app.srnd_y[0] = 362436069;
        app.srnd_z[0] = 521288629;
        app.srnd_w[0] = 88675123;
        set_seed(app, 1, DateTime.Now.Millisecond + 1);
        app.sysTim = 0;
        app.gamPha = 0;
        app.gamMod = 0;
        app.errNum = 0;
        app.datIni = 0;
        app.fonty = 0;
        app.fontHeight = gameSystem.KEY_DIR_1;
        app.get_res_mode = 0;
        app.get_res_mode_idx = 0;
        setHutiColor(app, 0);
        setFont(0, gameSystem.KEY_DIR_10);
        app.scrn_width = app.width;
        app.scrn_height = app.height;
        app.trans_mode = 0;
        app.nearest_mode = 0;
        app.color_kye_mode = 1;
        app.sync_time = 90;
        app.cut_cancel_flg = 0;
        // The loops below clear the first 59 image type entries and the first SYS_KEY_BUTTON_ON
        // save entries before the non-zero defaults are written. The order matters, because
        // clearing afterward would erase the defaults.
        for (cnt = 0; cnt < 59; cnt++)
            app.img_type_tbl[cnt] = 0;
        app.intFlg = app._intEve = false;
        for (cnt = 0; cnt < SYS_KEY_BUTTON_ON; cnt++)
            app.sys_save[cnt] = 0;
        app.sys_save[0x02] = KEY_DIR_ANA_ALL;
        app.sys_save[gameSystem.KEY_DIR_12] = KEY_DIR_ANA_ALL;
        app.sys_save[gameSystem.KEY_DIR_13] = 75;
        app.sys_save[0x04] = 0;
        app.sys_save[0x03] = 1;
        app.sys_save[0x06] = 1;
        app.sys_save[gameSystem.KEY_DIR_5] = 0;
        app.sys_save[gameSystem.KEY_DIR_6] = 0;
        app.sys_save[gameSystem.KEY_DIR_7] = 1;
        app.sys_save[gameSystem.KEY_DIR_8] = 1;
        app.sys_save[gameSystem.KEY_DIR_9] = 0;
        app.sys_save[gameSystem.KEY_DIR_10] = 0;
        app.sys_save[gameSystem.KEY_DIR_11] = 1;
        app.sys_save[gameSystem.KEY_DIR_15] = 1;
        app.sys_save[gameSystem.KEY_DIR_30] = 100;
        app.sys_save[gameSystem.KEY_DIR_MENU] = 1;
        app.sys_save[gameSystem.KEY_DIR_23] = 1;
        app.sys_save[gameSystem.KEY_DIR_ANA_ALL4] = 0;
        app.sys_save[gameSystem.KEY_SENSOR_INIT] = 2;
        app.sys_save[gameSystem.KEY_DIR_ALL] = 1;
        app.sys_save[gameSystem.KEY_DIR_MAX] = 1;
        app.sys_save[0x3D] = 1;
        app.sys_save[0x41] = 1;
        // The slot-1 random state words, masked to their low 32 bits, are handed to bdat_set with
        // sys_save at offsets 110, 114, 118 and 122, each with length 4.
        bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xffffffff), 4);
        bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0xffffffff), 4);
        bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0xffffffff), 4);
        bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0xffffffff), 4);
        icade_btn_data_init();
        app._init_flg = 1;
        app.item_chk_cnt = 1;
        app.map_reload_flg = 0;
        app.draw_tex_scale = 100;
        app.enco_chk_flg = 0;
        app.keep_data_chk_start = 0;
        app.gage_disp_flg = 0;
        app.map_op_del_flg = false;
        app.gamPhaMem = 0;
        app.draw_req_alpha = 100;

        kakin_point_henkou = false;

        for (cnt = 0; cnt < SYS_KEY_BUTTON_ON; cnt++)
        {
            shared_data.all_img[cnt] = -1;
            img_load_type[cnt] = 0;
        }
        font_init();

        app.shadow_use_flg = false;

        // A GameObject named "Directional light" must exist in the scene. Find returns null
        // otherwise, and the GetComponent call on the next line would throw.
        app.light_obj = GameObject.Find("Directional light");
        app.d_light = app.light_obj.GetComponent<Light>();

        // When hard_shadow_chk(0) returns 0, the light's shadows are turned off and its intensity
        // is set to zero.
        if (hard_shadow_chk(0) == 0)
        {
            app.d_light.shadows = LightShadows.None;
            app.d_light.intensity = 0f;
            app.shadow_use_flg = false;
        }

        app.efe_end_next_pha = 0;

        // Copies the 7 player names from the Japanese table when gameSystem.japan is true, and
        // from the e_ table otherwise.
        for (cnt = 0; cnt < 7; cnt++)
        {
            if (gameSystem.japan == true)
            {
                app.ply_name_tbl[cnt] = chr_name_tbl[cnt];
            }
            else
            {
                app.ply_name_tbl[cnt] = e_chr_name_tbl[cnt];
            }
        }

		movie_loop_cnt = 0;
        back_draw_cnt = 0;
        menu_stat_img_set_flg = 0;

        // The platform paths and package name are read only between exe_plugin_init and
        // exe_plugin_end.
        Binding.exe_plugin_init();
        sdcard_path = Binding.sdcard_path;
        mem_path = Binding.mem_path;
        pack_name = Binding.package_name;
        Binding.exe_plugin_end();

        g2d_init(screen_width, screen_height);

        ios_flg = 0;
        otoiawase_wait = 0;

        news_window_init();

        game_center_ctrl_init(app);

        analytics_init();

        get_ad_item_no = -1;

        // The interstitial is cached and requested in advance. The banner is requested and then
        // hidden at once, so ad_banner_show in paint controls when it appears.
        ChartboostMain.GetInstance().cb_cache_interstitial();
        ChartboostMain.GetInstance().RequestInterstitial();
        ChartboostMain.GetInstance().RequestBanner( 0 );
        ChartboostMain.GetInstance().HideBanner();

        app.show_bonus_point_flg = 0;
        app.bonus_point_add_flg = 0;
    }

    /// <summary>
    /// Called once per frame. The early returns below stop the frame before the border masks and ad
    /// processing when the end dialog is up, when resuming from a pause, or before appCanvas has
    /// finished.
    /// </summary>
    public void paint(GameLib app)
    {
        // On resume, the suspended time is added to startGameTime so the game clock skips the
        // pause. Example: start 1000, suspend at 5000, now 8000 gives 1000 + 3000 = 4000.
        if(app.startGameTime!=0&&app.suspendTime!=0)
        {
            long ll = currentTimeMillis();
            ll -= app.suspendTime;

            // A clock that reads earlier than suspendTime counts as no pause. If the sum wraps
            // negative, the old start is kept, and if that is also negative, the current time is
            // used.
            if(ll < 0){
                ll = 0;
            }

            ll += app.startGameTime;

            if(ll < 0){
                ll = app.startGameTime;

                if(ll<0){
                    ll = currentTimeMillis();
                }
            }

            app.startGameTime = ll;

            app.suspendTime = 0;

            // Input is cleared so that keys held during the suspend do not register on the first
            // frame back.
            key_buf_clear();
            app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = 0;
        }
        // States above 1 only draw a black screen and the end dialog. game_end_flg is raised from
        // 1 to 2 at the bottom of this method, so this path starts on the following frame.
        if (app.game_end_flg > 1)
        {
            __setColor(app, 0);
            _fillRect(0, 0, gameSystem.KEY_DIR_2 * 60, gameSystem.KEY_DIR_2 * 40);
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            draw_end_dialog(app);
            return;
        }

        // Leaving a pause forces a map redraw, blocks input for 5 frames, and flags the BGM when
        // gamPha is 10. If a title return, gauge or dialog is pending, the frame stops without
        // drawing, and ret_title moves to 2.
        if (shared_data.err_code == 0 && app.Pause_flg != 0)
        {
            app.map_rewrite_flg = 1;
            app.joy_wait = 5;
            app.Pause_flg = 0;
            if (app.gamPha == 10)
            {
                app.pause_bgm_flg = 1;
            }
            vib_time_set(app, 99);

            if (app.ret_title != 0 || app.draw_gage_flg != 0 || app.dialogFlg != 0)
            {
                if (app.ret_title != 0)
                {
                    app.ret_title = 2;
                }
                return;
            }

            __setColor(app, 0);
            _fillRect(0, 0, gameSystem.KEY_DIR_2 * 60, gameSystem.KEY_DIR_2 * 40);
            return;
        }

        if (shared_data.err_code == 0 && app._init_flg == 0)
        {
            return;
        }

        if (shared_data.err_code == 0)
        {
            int dialog_flg = app.dialogFlg;
            // paint_sub_flg prevents re-entry into paint_sub. The gauge is drawn instead only
            // while draw_gage_flg is set and no dialog is open.
            if (app.dialogFlg != 0 || app.draw_gage_flg == 0)
            {
                if (app.paint_sub_flg == 0)
                {
                    app.paint_sub_flg = 1;
                    paint_sub(app);
                    app.paint_sub_flg = 0;
                }
            }
            else
            {
                draw_gage(app, app.draw_gage_len);
            }
        }
        else
        {
            app.not_flip_cnt = 0;
            _paint_err(app);
        }

        if (app.game_end_flg == 1 )
        {
            fillRectRGB(0, 0, gameSystem.KEY_DIR_2 * 60, gameSystem.KEY_DIR_2 * 40, int.MinValue, 0, 1);
            app.game_end_flg = 2;
        }

        // Clipping is switched off so the four black bars can cover the area outside the play
        // field on every side. It is switched back on afterward.
        clip_enable_flg = false;
        __setColor(app, 0);
        _fillRect(-screen_ofx - 10, -screen_ofy - 10, screen_width + gameSystem.KEY_DIR_6, 10);
        _fillRect(-screen_ofx - 10, 0x280 + screen_ofy, screen_width + gameSystem.KEY_DIR_6, 10);
        _fillRect(-screen_ofx - 10, -screen_ofy, 11, screen_height);
        _fillRect(0x3c0 + screen_ofx, -screen_ofy, 10, screen_height);
        clip_enable_flg = true;

        // unlock_ad_koukoku_wait counts down one per frame, and the unlock below is only granted
        // once it reaches zero.
        if (unlock_ad_koukoku_wait > 0)
        {
            unlock_ad_koukoku_wait--;
        }

        if (get_ad_item_no == -1 || test_ad_unlcok == 2)
        {
            // The unlock is granted either when the test state has reached 2 or when the ad SDK
            // reports an unlock product. It adds 800 points, records the unlock, resets both
            // interstitial flags, sends analytics index 93 and hides the banner.
            if (unlock_ad_koukoku_wait == 0 && ad_disable_chk() == false &&
                (test_ad_unlcok == 2 || ChartboostMain.GetInstance().chk_ad_unlcok_product() != -1))
            {
                test_ad_unlcok = 0;
                set_unlock_ad_koukoku(1);
                unlock_ad_koukoku = 1;

                cb_show_interstitial_flg = 0;
                show_interstitial_end_flg = 0;

                kakin_point_add(app, 800);

                analytics_send_idx(gameLibWork, 93, 1);
                ad_banner_hide(app);
            }
            else
            {
                // Otherwise the SDK is polled for a purchased product. Its index selects the
                // points to add from point_add_num, and the index is reset to -1 so the next frame
                // polls again.
                get_ad_item_no = ChartboostMain.GetInstance().chk_ad_product();
                if (get_ad_item_no != -1)
                {
                    cb_show_interstitial_flg = 0;
                    show_interstitial_end_flg = 0;

                    kakin_point_add(app, point_add_num[get_ad_item_no]);

                    get_ad_item_no = -1;
                }
            }
        }

        // The test timer only runs while no AdMob-flagged interstitial is pending. When it reaches
        // zero in state 1, the state becomes 2, which grants the unlock on a later frame.
        if (admob_show_interstitial_flg == 0 && test_ad_unlcok_timer > 0)
        {
            test_ad_unlcok_timer--;
            if (test_ad_unlcok_timer == 0 && test_ad_unlcok == 1)
            {
                test_ad_unlcok = 2;
            }
        }

        // State machine: 1 requests an interstitial, or moves to 9999 when the network check
        // fails. 2 calls ShowInterstitial each frame while the status is 1 and returns to 0
        // otherwise. 9999 shows a fallback screen. interstitial_request_wait delays every step and
        // is shared with the Chartboost machine below.
        if (admob_show_interstitial_flg != 0)
        {
            if (interstitial_request_wait > 0)
            {
                interstitial_request_wait--;
            }
            else
            {
                if (admob_show_interstitial_flg == 1)
                {
                    if (!network_act_chk(0))
                    {
                        admob_show_interstitial_flg = 9999;
                    }
                    else
                    {
                        ChartboostMain.GetInstance().ShowReqInterstitial();
                        admob_show_interstitial_flg = 2;
                    }
                }
                else if (admob_show_interstitial_flg == 2)
                {
                    if (ChartboostMain.GetInstance().get_ad_interstitial_stat() != 1)
                    {
                        admob_show_interstitial_flg = 0;
                    }
                    else
                    {
                        ChartboostMain.GetInstance().ShowInterstitial();
                    }
                }
                else if (admob_show_interstitial_flg == 9999)
                {
                    // The fallback draws image 58 and registers KEY_DIR_31 over the whole screen.
                    // It stays until show_interstitial_end_flg is set, then clears both flags.
                    SprReqSubF(shared_data.all_img[58], -88, -64, -1, -1, -1, -1, 0, 0, 1.109375f, 1.5f, 0, -1, 0, 100, 100);
                    sys_key_req(gameSystem.KEY_DIR_31, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);

                    if(show_interstitial_end_flg != 0){
                        admob_show_interstitial_flg = 0;
                        show_interstitial_end_flg = 0;
                    }
                }
            }
        }

        // Same pattern for the Chartboost interstitial. Any state other than 1 or 9999, including
        // 2 after the show call, polls the status and returns to 0 once it is no longer 1.
        if (cb_show_interstitial_flg != 0)
        {
            if (interstitial_request_wait > 0)
            {
                interstitial_request_wait--;
            }
            else
            {
                if (cb_show_interstitial_flg == 1)
                {
                    if (!network_act_chk(0))
                    {
                        cb_show_interstitial_flg = 9999;
                    }
                    else
                    {
                        ChartboostMain.GetInstance().cb_show_interstitial();
                        cb_show_interstitial_flg = 2;
                    }
                }
                else if (cb_show_interstitial_flg == 9999)
                {
                    SprReqSubF(shared_data.all_img[58], -88, -64, -1, -1, -1, -1, 0, 0, 1.109375f, 1.5f, 0, -1, 0, 100, 100);
                    sys_key_req(gameSystem.KEY_DIR_31, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);

                    if(show_interstitial_end_flg != 0){
                        cb_show_interstitial_flg = 0;
                        show_interstitial_end_flg = 0;
                    }
                }
                else if (ChartboostMain.GetInstance().get_cb_interstitial_stat() != 1)
                {
                    cb_show_interstitial_flg = 0;
                }
            }
        }

        // Runs last on every frame that gets this far, after the reward and interstitial checks.
        ad_banner_show(app);
    }
}
