/*
 * Runs the title screen. A step machine in Update fades the screen in and waits for a menu choice
 * in nextSceneNo. It then fades out and hands the chosen scene name to csInit before loading the
 * "Init" scene. In parallel, coroutines fetch the news XML (or reuse the copy cached in csCmn),
 * parse it with PerseXmlNode, and later load or download the news image when the news button is
 * pressed. newsStep gates the dialog: it opens only after the XML step ends and grows only after
 * the image step ends, while Update advances dlgNews and dlgCount and OnGUI reads them to draw it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class csTitle : MonoBehaviour
{
	public const string strSiteURL = "http://www.game-site.example/";
	public const string strNewsDomain = "http://news-host.example/mobile_news/horizon_android";

	/// <summary>
	/// Duration of the news dialog's open and close animations; dlgCount runs between 0 and this
	/// value, and OnGUI scales the image by dlgCount divided by it.
	/// </summary>
	private const float NEWS_DLG_OPEN_SEC = 0.25f;

	public GUISkin skinBtnOption;
	public GUISkin skinBtnCredit;

	public Texture2D imgBg;
	public Texture2D imgTitleBg;

	public static GameObject titleBgm;
	public AudioClip bgmMenu;

	private enum STEP
	{
		INIT,
		FADEIN,
		MAIN,
		MAIN_,
		LOAD
	}

	/// <summary>
	/// Starts at INIT as the enum default; INIT and FADEIN each last one frame, and MAIN_ waits for
	/// the fade-out before loading.
	/// </summary>
	STEP step;

	/// <summary>
	/// Indexed by nextSceneNo; the menu buttons set only 1 to 4.
	/// </summary>
	private string[] levelName = {
		"Title",
		"Game",
		"Score",
		"Option",
		"Credit",
	};

	/// <summary>
	/// -1 means no choice yet; MAIN starts the fade-out once this is 0 or more.
	/// </summary>
	int nextSceneNo;

	/// <summary>
	/// Slide-in progress from 0 to 1; it rises by 2.5 per second after the fade-in ends, so the
	/// slide takes 0.4 seconds.
	/// </summary>
	float demoCnt;

	/// <summary>
	/// The order matters, because Update and OnGUI compare steps with &gt;=.
	/// </summary>
	private enum NEWS_STEP
	{
		INIT,
		DL_NEWS,
		DL_NEWS_END,
		DL_IMG,
		DL_IMG_END,
	}
	/// <summary>
	/// Appended to strNewsDomain and indexed by csCmn.language.
	/// </summary>
	public readonly string[]strNewsURL =
	{
		"/ja_NEWS.xml",
		"/en_NEWS.xml",
		"/zh_tw_NEWS.xml",
		"/zh_cn_NEWS.xml",
	};

	public string strLocalNewsImagePath;

	NEWS_STEP newsStep;

	private enum EN_NEWS_DLG_STATE
	{
		DLG_NONE,
		DLG_OPEN,
		DLG_SHOW,
		DLG_CLOSE,
	}
	EN_NEWS_DLG_STATE dlgNews;
	float dlgCount;

	public Hashtable hashNews;

	public Texture2D imgNews;
	public Texture2D imgNoNews;
	public Texture2D imgExMark;
	public Texture2D imgGoButton;
	public Texture2D imgBackButton;
	public Texture2D imgConnecting;

	/// <summary>
	/// Last press position, rewritten each frame into 480x800 GUI space with y counted from the
	/// top.
	/// </summary>
	public int tx = -100;
	public int ty = -100;

	public XmlDocument pXmlDoc;

	public int connectingCount;

	/// <summary>
	/// Suffix of the "main_menu" texture for each language index; ja and en share one texture.
	/// </summary>
	static int[]lang2imgD =
	{
		0,	//ja
		0,	//en
		2,	//zh-tw
		3,	//zh-cn
	};
	//		  uv x y w h
	static int[,]langUVWH =
	{
		{ 0  ,   0 , 417 , 103 },
		{ 0  , 104 , 417 , 103 },
		{ 418,   0 , 231 ,  75 },
		{ 418,  76 , 231 ,  75 },
		{ 418, 152 , 231 ,  75 },
		{ 650,   0 , 231 ,  75 },
		{ 650,  76 , 231 ,  75 },
		{ 650, 152 , 231 ,  75 },
		{   0, 213 , 231 ,  75 },
		{ 237, 235 , 231 ,  75 },
		{   5, 315 , 337 ,  16 },
	};

	/// <summary>
	/// XmlNodeの子ノードを再帰的に調べてハッシュテーブルを返す
	/// </summary>
	/// <returns>ハッシュテーブル</returns>
	public Hashtable PerseXmlNode(XmlNode node)
	{
		// Example: <n><id>3</id><a><b>x</b></a></n> yields {id:"3", a:{b:"x"}}, since a lone text
		// child becomes a string and anything else a nested table.
		Hashtable result = new Hashtable();
		foreach (XmlNode childNode in node.ChildNodes)
		{
			string key = childNode.Name;
			object value = null;

			// A child without children keeps its own Value, which is null for an empty element.
			if (childNode.HasChildNodes)
			{
				if (childNode.ChildNodes.Count > 1)
				{
					value = PerseXmlNode(childNode);
				}
				else if (childNode.ChildNodes[0].NodeType == XmlNodeType.Text)
				{
					value = childNode.ChildNodes[0].Value;
				}
				else
				{
					value = PerseXmlNode(childNode);
				}
			}
			else
			{
				value = childNode.Value;
			}

			// A repeated element name turns the first Hashtable into a List<Hashtable> and appends
			// later ones; a repeated name whose first value is a string matches neither branch and
			// keeps the first value.
			if (result.ContainsKey(key))
			{
				if (result[key] is List<Hashtable>)
				{
					var list = (List<Hashtable>)result[key];
					list.Add((Hashtable)value);
					result[key] = list;
				}
				else if (result[key] is Hashtable)
				{
					var list = new List<Hashtable>();
					var hash = (Hashtable)result[key];
					list.Add(hash);
					list.Add((Hashtable)value);
					result[key] = list;
				}
			}
			else
			{
				result.Add(key, value);
			}
		}
		return result;
	}

	private IEnumerator downloadNewsData()
	{
		// Starts from the cached XML; the network is used only when no check has run yet or the
		// language changed since the last one.
		string xmlNews = csCmn.strNews;

		newsStep = NEWS_STEP.INIT;

		if (!csCmn.bCheckNews || csCmn.nCheckLang != csCmn.language)
		{
			newsStep = NEWS_STEP.DL_NEWS;

			WWW www = new WWW(strNewsDomain+ strNewsURL[csCmn.language]);
			yield return www;

			xmlNews = www.text;
		}

		// Marks this language as checked, so later visits reuse csCmn.strNews.
		csCmn.bCheckNews = true;
		csCmn.nCheckLang = csCmn.language;

		// Resets to no news and the placeholder image; a parse failure leaves hashNews null.
		hashNews = null;
		imgNews = imgNoNews;

		//XmlをPerseする
		try
		{
			pXmlDoc = new XmlDocument();
			pXmlDoc.LoadXml(xmlNews);
			hashNews = PerseXmlNode(pXmlDoc.DocumentElement);
		}
		catch (XmlException ex)
		{
			Debug.Log("XmlException:" + ex.Message);
			hashNews = null;
		}
		catch (System.Exception ex)
		{
			Debug.Log("Exception:" + ex.Message);
			hashNews = null;
		}

		strLocalNewsImagePath = Application.persistentDataPath + "/news.png";

		if (hashNews != null && hashNews.ContainsKey("id"))
		{
			int id = int.Parse(hashNews["id"] as string);
			// Example: cached nNewsID 5 and downloaded id 6 stores the new XML and deletes the
			// saved image so downloadNewsImage fetches it again; id 5 in the same language keeps
			// everything.
			if (id > csCmn.nNewsID || csCmn.language != csCmn.nNewsLang)
			{
				csCmn.strNews = xmlNews;
				csCmn.nNewsID = id;
				csCmn.nNewsLang = csCmn.language;
				if (File.Exists(strLocalNewsImagePath))
				{
					File.Delete(strLocalNewsImagePath);
				}
				csCmn.Save();
			}
		}

		// From here the news button may open the dialog.
		newsStep = NEWS_STEP.DL_NEWS_END;
	}

	private IEnumerator downloadNewsImage()
	{
		strLocalNewsImagePath = Application.persistentDataPath + "/news.png";

		if (hashNews != null && hashNews.ContainsKey("id"))
		{
			// A saved image is read from disk instead of downloading again.
			if (File.Exists(strLocalNewsImagePath))
			{
				WWW www = new WWW("file://" + strLocalNewsImagePath);
				yield return www;

				Texture2D tex = null;
				// A failure clears hashNews and zeroes nNewsID, which hides the go button and the
				// unread mark.
				if (www == null || !string.IsNullOrEmpty(www.error) || (tex = www.texture) == null)
				{
					hashNews = null;
					csCmn.nNewsID = 0;
				}
				else
				{
					// Frees the previously loaded texture unless it is the shared placeholder.
					if (imgNews != imgNoNews)
					{
						Destroy(imgNews);
					}
					imgNews = tex;
				}
				dlgCount = 0;
			}
			else
			{
				if (hashNews.ContainsKey("image"))
				{
					// DL_IMG makes OnGUI draw the blinking connecting overlay while waiting.
					newsStep = NEWS_STEP.DL_IMG;

					WWW www = new WWW(strNewsDomain + hashNews["image"]);
					yield return www;

					Texture2D tex = null;
					if (www == null)
					{
						hashNews = null;
						csCmn.nNewsID = 0;
					}
					else if (!string.IsNullOrEmpty(www.error))
					{
						hashNews = null;
						csCmn.nNewsID = 0;
					}
					else if ((tex = www.texture) == null)
					{
						hashNews = null;
						csCmn.nNewsID = 0;
					}
					else
					{
						imgNews = tex;

						// Stores the downloaded bytes so later visits load them from disk.
						FileStream fs = File.OpenWrite(strLocalNewsImagePath);
						fs.Write(www.bytes, 0, www.bytes.Length);
						fs.Close();
					}
					dlgCount = 0;
				}
			}
		}

		// Reached even without news, so the dialog then opens with imgNoNews.
		newsStep = NEWS_STEP.DL_IMG_END;
	}

	// Use this for initialization
	void Awake ()
	{
		//使う言語に応じて画像を切り替え
		Texture2D tex;
		// Loads the language's menu texture and registers it with langUVWH; the local reference is
		// dropped before UnloadUnusedAssets.
		tex = (Texture2D)Resources.Load("main_menu" + lang2imgD[csCmn.language], typeof(Texture2D));
		csCmn.SetLangInfo(tex, langUVWH);
		tex = null;
		Resources.UnloadUnusedAssets();
	}

	void Start ()
	{
		csCmn.GameInit();

		Time.timeScale = 1.0f;

		nextSceneNo = -1;

		demoCnt = 0;

		// titleBgm is static and kept across loads, so returning here while it still exists does
		// not create a second player.
		if(titleBgm == null)
		{
			titleBgm = new GameObject("TitleBgm");
			titleBgm.AddComponent<AudioSource>();
			titleBgm.audio.clip = bgmMenu;
			titleBgm.audio.loop = true;
			titleBgm.audio.volume = csCmn.volBGM/23.0f;
			titleBgm.audio.Play();
			DontDestroyOnLoad(titleBgm);

		}

		StartCoroutine("downloadNewsData");
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch(step)
		{
		case STEP.INIT:
			csWipe.Black(true);
			step = STEP.FADEIN;
			break;
		case STEP.FADEIN:
			csWipe.FadeIn();
			step = STEP.MAIN;
			break;
		case STEP.MAIN:
			if(csWipe.IsEnd() == true)
			{
				demoCnt += Time.deltaTime * 2.5f;
				if(demoCnt > 1)
				{
					demoCnt = 1;
				}

				// A choice made during the fade-in is acted on once the fade ends.
				if(nextSceneNo >= 0)
				{
					csWipe.FadeOut(0.5f, true);
					step = STEP.MAIN_;
				}
			}
			break;
		case STEP.MAIN_:
			if(csWipe.IsEnd() == true)
			{
				// Only the Game scene stops the title music and drops the news data.
				if(nextSceneNo == 1)
				{
					if(titleBgm != null)
					{
						titleBgm.audio.Stop();
						Destroy(titleBgm);
						titleBgm = null;
					}

					if(hashNews != null)
					{
						hashNews.Clear();
						hashNews = null;
					}
					imgNews = null;
				}

				csInit.SetLevelName(levelName[nextSceneNo]);
				Application.LoadLevel("Init");
				step = STEP.LOAD;
			}
			break;
		case STEP.LOAD:
			// Returns before input handling, so nothing reacts while loading.
			return;
		}

		csCmn.SetButtonLangInput();

		bool bTouchStart = false;

		//インプット更新
		if(Input.touchCount > 0)
		{
			Touch t = Input.touches[0];
			if(t.phase == TouchPhase.Began)
			{
				bTouchStart = true;
				tx = (int)t.position.x;
				ty = (int)t.position.y;
			}
		}

		// A mouse press overrides a touch in the same frame.
		if(Input.GetMouseButtonDown(0) == true)
		{
			bTouchStart = true;
			tx = (int)Input.mousePosition.x;
			ty = (int)Input.mousePosition.y;
		}

		//解像度変換
		Vector2 v = new Vector2(tx, ty);
		csCmn.ConvInputGUI(ref v);

		tx = (int)v.x;
		// Input y counts from the bottom; subtracting from 800 matches the top-based GUI
		// rectangles.
		ty = 800-(int)v.y;

		switch (dlgNews)
		{
		case EN_NEWS_DLG_STATE.DLG_OPEN:
			// Growth waits for the image step; at full size the news is marked read, about 15
			// frames at 60 fps.
			if (newsStep >= NEWS_STEP.DL_IMG_END)
			{
				dlgCount += Time.deltaTime;
				if (dlgCount >= NEWS_DLG_OPEN_SEC)
				{
					dlgCount = NEWS_DLG_OPEN_SEC;
					dlgNews = EN_NEWS_DLG_STATE.DLG_SHOW;

					if (csCmn.nNewsID != 0)
					{
						csCmn.nNewsIDRead = csCmn.nNewsID;
						csCmn.Save();
					}
				}
			}
			break;
		case EN_NEWS_DLG_STATE.DLG_CLOSE:
			dlgCount -= Time.deltaTime;
			if (dlgCount <= 0)
			{
				dlgCount = 0;
				dlgNews = EN_NEWS_DLG_STATE.DLG_NONE;
			}
			break;
		case EN_NEWS_DLG_STATE.DLG_SHOW:
			if (bTouchStart)
			{
				// Mirrors OnGUI's full-size layout. Example: a 480x400 image gives w 360, h 300, x
				// 60, y 198; the go band spans x 79 to 401 and y 498 to 602, and the close square
				// spans x 334 to 420 and y 198 to 284.
				int w = (int)(imgNews.width * 0.75f);
				int h = (int)(imgNews.height * 0.75f);

				int x = (480 - w) / 2;
				int y = (800 - (h + 104)) / 2;

				int _x = x + ((w - 322) >> 1);
				int _y = y + h;

				if (csCmn.nNewsID != 0 && (tx >= _x && tx <= _x + 322) && (ty >= _y && ty <= _y + 104))
				{
					if (hashNews != null && hashNews.ContainsKey("url"))
					{
						Application.OpenURL(hashNews["url"] as string);
					}
					else
					{
						Application.OpenURL(strSiteURL);
					}
				}

				_x = x + w - 86;
				_y = y;

				if ((tx >= _x && tx <= _x + 86) && (ty >= _y && ty <= _y + 86))
				{
					dlgNews = EN_NEWS_DLG_STATE.DLG_CLOSE;
					// The close animation counts back down from full size.
					dlgCount = NEWS_DLG_OPEN_SEC;
				}
			}
			break;
		}
	}
	
	void OnGUI ()
	{
		csCmn.SetGUIMatrix();

		if(step >= STEP.MAIN)
		{
			if(demoCnt < 1)
			{
				csCmn.DrawTexture(imgBg, 0, 0);
				// Eases from 1 to 0, so elements start 450 pixels off; at demoCnt 0.5, f is about
				// 0.293 and move about 132.
				float f = 1.0f - Mathf.Sin((demoCnt * Mathf.PI)/2);

				float move = 450 * f;
				float move2 = 450 * f;
				csCmn.DrawTexture(imgTitleBg, 0, 96 - move2);
				csCmn.DrawLangTex(2, 7 - move, 498);
				csCmn.DrawLangTex(4, 123, 586 + move2);
				csCmn.DrawLangTex(8, 242 + move, 498);
				
				csCmn.DrawTexture(skinBtnOption.button.normal.background, 383 + move, 702);

				csCmn.DrawTexture(skinBtnCredit.button.normal.background, 15 - move, 702);
				csCmn.DrawLangTex(0, 32, 376 + move2);
				csCmn.DrawLangTex(10, 75, 780 + move2);
			}
			else
			{
				csCmn.DrawTexture(imgBg, 0, 0);
				csCmn.DrawTexture(imgTitleBg, 0, 96);
				csCmn.DrawLangTex(10, 75, 780);

				bool bDlg = dlgNews != EN_NEWS_DLG_STATE.DLG_NONE;

				// Buttons exist only with no dialog open; each action also needs step MAIN, so
				// clicks during fades are ignored.
				if (!bDlg)
				{
					if(csCmn.ButtonLang(0, 32, 376 ) == true && step == STEP.MAIN)
					{
						// The tutorial follows tutoSW but is forced on when lookTuto is false.
						csCmn.tutolFlg = csCmn.tutoSW;
						if(csCmn.lookTuto == false)
						{
							csCmn.tutolFlg = true;
						}
						nextSceneNo = 1;
		
						PlaySeEnter();
					}

					if (csCmn.ButtonLang(2, 7, 498) == true)
					{
						Debug.Log("push news");

						if (step == STEP.MAIN && newsStep >= NEWS_STEP.DL_NEWS_END)
						{
							dlgNews = EN_NEWS_DLG_STATE.DLG_OPEN;
							dlgCount = 0;
							connectingCount = 0;
							StartCoroutine("downloadNewsImage");

							PlaySeEnter();
						}
					}

					if(csCmn.ButtonLang(4, 123, 586 ) == true && step == STEP.MAIN)
					{
						PlaySeEnter();
						Application.OpenURL(strSiteURL);
					}

					if(csCmn.ButtonLang(8, 242, 498 ) == true && step == STEP.MAIN)
					{
						nextSceneNo = 2;
						PlaySeEnter();
					}

					GUI.skin = skinBtnOption;
					if(GUI.Button(new Rect(383, 702, 82, 82), string.Empty) == true  && step == STEP.MAIN)
					{
						nextSceneNo = 3;
						PlaySeEnter();
					}

					GUI.skin = skinBtnCredit;
					if(GUI.Button(new Rect(15, 702, 82, 82), string.Empty) == true  && step == STEP.MAIN)
					{
						nextSceneNo = 4;
						PlaySeEnter();
					}
				}

				if (bDlg)
				{
					if (newsStep == NEWS_STEP.DL_IMG)
					{
						GUI.color = new Color(0, 0, 0, 0.8f);
						GUI.Box(new Rect(0, 0, 480, 800), string.Empty);

						// Counts OnGUI calls masked to 0 to 7, drawing the image on the first four
						// of every eight so it blinks.
						connectingCount++;
						connectingCount &= 7;
						if (connectingCount < 4)
						{
							GUI.color = Color.white;
							float w = imgConnecting.width * 0.75f;
							float h = imgConnecting.height * 0.75f;
							GUI.DrawTexture(new Rect((480 - w) / 2, (800 - h) / 2, w, h), imgConnecting);
						}
					}
					else if (newsStep == NEWS_STEP.DL_IMG_END)
					{
						// Size follows dlgCount, so the image grows and shrinks with the
						// animation, using the same layout as Update's hit test.
						int w = (int)(imgNews.width * dlgCount / NEWS_DLG_OPEN_SEC * 0.75f);
						int h = (int)(imgNews.height * dlgCount / NEWS_DLG_OPEN_SEC * 0.75f);

						int x = (480 - w) / 2;
						int y = (800 - (h + 104)) / 2;

						GUI.color = new Color(0, 0, 0, 0.5f);
						GUI.Box(new Rect(0, 0, 480, 800), string.Empty);

						GUI.color = Color.white;
						GUI.DrawTexture(new Rect(x, y, w, h), imgNews);

						if (dlgNews == EN_NEWS_DLG_STATE.DLG_SHOW)
						{
							if (csCmn.nNewsID != 0)
							{
								float _w = imgGoButton.width * 0.75f;
								float _h = imgGoButton.height * 0.75f;
								GUI.DrawTexture(new Rect((480 - _w) / 2, y + h + 5, _w, _h), imgGoButton);
							}

							{
								float _w = imgBackButton.width * 0.75f;
								float _h = imgBackButton.height * 0.75f;
								// Drawn 5 pixels outside the image's top-right corner.
								GUI.DrawTexture(new Rect(x + w - 86 - 5, y - 5, _w, _h), imgBackButton);
							}
						}
					}
				}
				else
				{
					// Marks news that has not been read yet.
					if(csCmn.nNewsID != 0 && csCmn.nNewsID != csCmn.nNewsIDRead)
					{
						GUI.color = Color.white;
						GUI.DrawTexture(new Rect(10, 488, imgExMark.width * 0.75f, imgExMark.height * 0.75f), imgExMark);
					}
				}
			}
		}
	}

	void PlaySeEnter()
	{
		// Uses this object's AudioSource at the sound-effect volume.
		audio.volume = csCmn.volSE/23.0f;
		audio.Play();
	}
}
