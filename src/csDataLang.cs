/*
 * Holds the per-language textures: csCockpit reads the tutorial pages, the pause and confirm label
 * sheets, and the retry message.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////
//
//      言語データ
//
/////////////////////////////////////////////////////////////////////
public class csDataLang : MonoBehaviour {
    public Texture2D[] imgCtrl;
    public Texture2D imgLang_P;
    public Texture2D imgLang_M;
    public Texture2D imgLang_R;
}
