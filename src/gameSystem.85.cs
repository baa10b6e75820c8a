/*
 * Positions a web view over part of the game screen and forwards exit and paging calls to GSYS.
 * web_view_req turns a rectangle given in game coordinates into pixel margins from each edge of
 * the main camera's view. It stores these margins with the URL and the game-space window, then
 * sets web_view_ctrl_pha to 1 so that the request is handled later.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public partial class gameSystem {
    /// <summary>
    /// Example: screen_width 960, view_scale 2 and a 2000-pixel-wide camera give aw 1920 and margin
    /// ml 40. With mx 100 and mw 200, this yields l = 240 and r = 2000 - 640 = 1360.
    /// </summary>
    void web_view_req( string url, int mx, int my, int mw, int mh ) {
        int		l, t, r, d;
        float	aw, ah, ml, mt, scx, scy;
        float	oScale = view_scale;
        float	cWid = Glb.Wk.main_camear.pixelWidth;
        float	cHeight = Glb.Wk.main_camear.pixelHeight;

        
        scx = screen_width;
        scy = screen_height;
        aw = (float)Math.Round( scx * oScale );
        ah = (float)Math.Round( scy * oScale );
        
        // The letterbox margin is clamped to 0 when the scaled game area is larger than the
        // camera.
        ml = (cWid - aw) / 2;
        if( ml < 0 ) {
            ml = 0;
        }
        mt = (cHeight - ah) / 2;
        if( mt < 0 ) {
            mt = 0;
        }
        aw = (float)Math.Round( mx *oScale );  
        ah = (float)Math.Round( my *oScale ); 
       
        l = (int)(aw + ml);
         
        t = (int)(ah + mt);
        
        aw = (float)Math.Round( (mx+mw) *oScale ); 
        ah = (float)Math.Round( (my+mh) *oScale ); 
        
        r = (int)( cWid - (aw + ml));

        d = (int)(cHeight - (ah + mt));

		// The window is kept in game units, with x shifted by -screen_ofx.
		web_view_window_x = mx + -screen_ofx;
		web_view_window_y = my;
		web_view_window_w = mw;
		web_view_window_h = mh;
        web_view_url = url;
        web_view_ml = l;
        web_view_mt = t;
        web_view_mr = r;
        web_view_md = d;
        web_view_ctrl_pha = 1;
    }
  
    void web_view_exit() {
        GSYS.webViewExit();
    }
    
    void web_view_pageUp() {
         GSYS.webViewPageUp();
    }
    
    void web_view_pageDown() {
         GSYS.webViewPageDown();
    }
}
