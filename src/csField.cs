/*
 * Builds a track of 20-unit cells on a wrapping 20×20 grid (a 400-unit square field). MakeMapCip
 * and MakeTutoMapCip only record planned cells in the static tables mapN and mapF. FixedUpdate
 * then spawns each pending cell in a 3×3 window ahead of the player, along with its obstacle,
 * coins and objects from a reused pool. The static accessors let other code read or clear per-cell
 * flags. Start must run first, because it clears the tables, builds the pool and plans the first
 * stretch.
 */
using UnityEngine;

public class csField : MonoBehaviour {
	public GameObject eth1;
	public GameObject[] stg1;
	public GameObject[] stg2;
	public GameObject[] stg3;
	public GameObject[] coin;
	public GameObject[] obs;
	private Transform ply;
	/// <summary>
	/// Prefab table indexed [stage, chip kind]; Start fills only rows 0 and 1, from stg1 and stg2.
	/// </summary>
	private GameObject[,] stg = new GameObject[3,8];
	/// <summary>
	/// Pool of 40 objects that is reused in rotation through ethCnt instead of instantiating new
	/// ones.
	/// </summary>
	private GameObject[] eth = new GameObject[40];
	private const int COIN_DIS = 500;
	private static int stgNo;
	private static int chipNum;
	private int ethCnt;
	private static int ethNum;
	private static int ethSet;
	private Vector3 offv;
	public const float CLIPPING_DIS = 35.0f;
	private static int obsNum;
	/// <summary>
	/// Per cell: [0] = stage*10 + chip kind, [1] = yaw in degrees, [2] = special number used by
	/// tutorial cells.
	/// </summary>
	private static int[,] mapN = new int[400,3];
	/// <summary>
	/// Per cell flags: [0] pending spawn, [1] turn, [2] turn OK, [3] afterT, [4] obsOFF, [5] boss,
	/// [6] tuto.
	/// </summary>
	private static bool[,] mapF = new bool[400,7];
	/// <summary>
	/// Cumulative thresholds for a roll of 0..99 in MakeMapCip. In stgRate0, srGp[4] is 100, so the
	/// final else branch (chip 7) is never reached; with stgRate1 it is taken for rolls of 70..99.
	/// </summary>
	private static int[] stgRate0 = {25,45,65,85,100,100};
	private static int[] stgRate1 = {15,30,45,60,70,100};
	private static int[] obsTbl0 = { 0,1,2 };
	private static int[] obsTbl1 = { 1,3,4 };
	/// <summary>
	/// Heights for q = 2..8 within a 10-step row, forming an arc over jumpable obstacles.
	/// </summary>
	private static float[] jumpTbl = { 0.9f,1.51f,1.86f,1.96f,1.8f,1.38f,0.71f };
	/// <summary>
	/// Each row holds: x offset, z offset, chip kind, yaw, special number.
	/// </summary>
	private static int[,] tutoMap0 = {
		 { 0,5,0,0,1 }
		,{ 0,6,0,0,0 }
		,{ 0,7,4,0,0 }
		,{ 1,7,0,90,0 }
	};
	private static int[,] tutoMap1 = {
		 { 2,0,0,90,0 }
		,{ 3,0,0,90,1 }
		,{ 4,0,0,90,0 }
		,{ 5,0,3,0,0 }
		,{ 5,1,0,0,0 }
	};
	private static int[,] tutoMap2 = {
		 { 0, 2,0,0,0 }
		,{ 0, 3,0,0,1 }
		,{ 0, 4,0,0,0 }
		,{ 0, 5,1,0,0 }
		,{ 0, 6,0,0,0 }
		,{ 0, 7,0,0,0 }
		,{ 0, 8,0,0,1 }
		,{ 0, 9,0,0,0 }
		,{ 0,10,0,0,2 }
		,{ 0,11,0,0,0 }
		,{ 0,12,0,0,0 }
		,{ 0,13,0,0,1 }
		,{ 0,14,0,0,0 }
		,{ 0,15,6,0,0 }
		,{ -1,15,0,270,0 }
		,{ 1,15,0,90,0 }
	};
	private static int[,] tutoMap5 = {
		 { 2,0,0,90,0 }
		,{ 3,0,0,90,1 }
		,{ 4,0,0,90,3 }
		,{ 5,0,0,90,4 }
		,{ 6,0,0,90,0 }
		,{ 7,0,3,0,1 }
		,{ 7,1,0,0,0 }
	};

	void Start() {
		for(int i=0;i<8;i++)stg[0,i]=stg1[i];
		for(int i=0;i<8;i++)stg[1,i]=stg2[i];
		// The tables are static, so they would otherwise keep the values from a previous scene.
		for(int i=0;i<400;i++){
			for(int j=0;j<3;j++)mapN[i,j]=0;
			for(int j=0;j<7;j++)mapF[i,j]=false;
		}
		for(int i=0;i<40;i++) {
			eth[i] = (GameObject)Instantiate(eth1, Vector3.zero, Quaternion.identity);
			eth[i].SetActiveRecursively(false);
		}
		ply = csGame.ply;
		stgNo = 0;
		chipNum = 0;
		ethCnt = 0;
		ethNum = 0;
		ethSet = 0;
		obsNum = 0;
		// Pre-marks cells (0,2)..(0,4) as straight chips so the opening stretch exists before any
		// planning.
		for(int m=0;m<3;m++)SetMapCip(0,2+m,0,0,true);
		if(csCmn.tutolFlg){
			MakeTutoMapCip(new Vector3(10,0,10),0,false);
		} else {
			// 70/20 gives row 3, and MakeMapCip starts two cells ahead, at row 5, directly after
			// the preset rows 2..4.
			MakeMapCip(new Vector3(10,0,70),0);
		}
	}

	void FixedUpdate() {
		int mtX = ConvFPos2MPos(ply.position.x);
		int mtZ = ConvFPos2MPos(ply.position.z);
		// Shifts the window so it lies ahead of the player. For runWay 0, x spans mtX-1..mtX+1 and
		// z spans mtZ+3 down to mtZ+1.
		if(csGame.runWay==0){
			mtX -= 1;
			mtZ += 3;
		} else if(csGame.runWay==90){
			mtZ += 1;
			mtX += 1;
		} else if(csGame.runWay==180){
			mtX -= 1;
			mtZ -= 1;
		} else if(csGame.runWay==270){
			mtX -= 3;
			mtZ += 1;
		}
		for(int j=0;j<3;j++){
			for(int k=0;k<3;k++){
				int id = GetMapID(mtX+k,mtZ-j);
				// The flag is cleared before spawning, so each planned cell is instantiated only
				// once.
				if(mapF[id,0]){
					mapF[id,0]=false;
					int n0 = mapN[id,0]/10;
					int n1 = mapN[id,0]%10;
					int x = (mtX+k)*20+10;
					int z = (mtZ-j)*20+10;
					int ang = mapN[id,1];
					int obsNo = 0;
					int isL = Random.Range(0,2);
					bool ethL = false;
					Vector3 v = new Vector3(x,0,z);
					Quaternion r = Quaternion.Euler(0,ang,0);
					// Rotates local offsets (lane, height, depth) into the cell's orientation.
					Matrix4x4 m = Matrix4x4.TRS(Vector3.zero,r,Vector3.one);
					Instantiate(stg[n0,n1],v,r);
					if(n1==0){
						bool isObs=false;
						// Stage 0 draws obstacle 0, 1 or 2; stage 1 draws 1, 3 or 4.
						obsNo = Random.Range(0,3);
						if(n0==0){
							obsNo = obsTbl0[obsNo];
						} else {
							obsNo = obsTbl1[obsNo];
						}
						if(csCmn.tutolFlg){
							// Special numbers 2..4 force fixed setups; with 0 or 1, isObs stays
							// false.
							if(mapN[id,2]>1){
								switch(mapN[id,2]){
								case 2:
									isObs=true;
									obsNo=4;
									break;
								case 3:
									ethL=true;
									break;
								case 4:
									isObs=true;
									obsNo=2;
									isL=1;
									ethL=true;
									break;
								}
							}
						} else {
							// Allows at most 3 obstacles per planned batch, and none on obsOFF or
							// boss cells. The first obstacle has a 70% chance and later ones 30%.
							// On afterT cells there are none below a runDis of 500, and the chance
							// is halved (35/15) up to 1500.
							if(obsNum<3 && !mapF[id,4] && !mapF[id,5]){
								if(mapF[id,3]){
									if(csGame.runDis>=1500){
										isObs = (Random.Range(0,100) < ((obsNum==0) ? 70:30));
									} else if(csGame.runDis>=500){
										isObs = (Random.Range(0,100) < (((obsNum==0) ? 70:30)/2));
									}
								} else {
									isObs = (Random.Range(0,100) < ((obsNum==0) ? 70:30));
								}
							}
						}
						if(isObs){
							obsNum++;
							switch(obsNo){
							case 0:
								Instantiate(obs[obsNo],v,Quaternion.Euler(0,ang+Random.Range(-25,26),0));
								break;
							case 1:
								Instantiate(obs[obsNo],v,r);
								break;
							case 2:
								// isL 1 flips the obstacle by 180°, and the coin below moves to
								// the matching lateral side.
								Instantiate(obs[obsNo],v,Quaternion.Euler(0,ang+180*isL,0));
								if(csGame.runDis > COIN_DIS && !csCmn.tutolFlg){
									offv = m.MultiplyVector(new Vector3((isL==0)?-0.8f:0.8f,0,2f));
									Instantiate(coin[GetCoinNo()],v+offv,r);
								}
								break;
							case 3:
								Instantiate(obs[obsNo],v,r);
								break;
							case 4:
								Instantiate(obs[obsNo],v,r);
								if(csGame.runDis > COIN_DIS){
									offv = m.MultiplyVector(new Vector3(0,2.5f,-8f));
									Instantiate(coin[GetCoinNo()],v+offv,r);
								}
								break;
							}
						}
						// ethL (tutorial cases 3 and 4) forces a 10-object row in lane -0.8, even
						// on boss cells.
						if(!mapF[id,5] || ethL) {
							float ethPos = GetEterLine();
							if(ethL) {
								ethPos = -0.8f;
								ethSet = 10;
							}
							// Steps along the cell at z = -10, -8 … 8. Objects are placed only
							// while the ethSet budget remains and fewer than 39 are counted
							// active.
							for(int q=0;q<10;q++){
								if(ethSet > 0 && ethNum < 39) {
									float hight = 0;
									if(isObs) {
										switch(obsNo) {
										case 0:
										case 1:
											// Arcs over obstacles 0 and 1. Obstacle 2 arcs only
											// when the lane is on its side. Obstacles 3 and 4 dip
											// to -0.6 for q = 3..6.
											if(q>=2 && q<=8)hight = jumpTbl[q-2];
											break;
										case 2:
											if(isL==0) {
												if(ethPos<=0 && q>=2 && q<=8) {
													hight = jumpTbl[q-2];
												}
											} else {
												if(ethPos>=0 && q>=2 && q<=8) {
													hight = jumpTbl[q-2];
												}
											}
											break;
										case 3:
										case 4:
											if(q>=3 && q<=6)hight = -0.6f;
											break;
										}
									}
									offv = m.MultiplyVector(new Vector3(ethPos,hight,q*2-10f));
									eth[ethCnt].transform.position = v + offv;
									eth[ethCnt].transform.rotation = r;
									eth[ethCnt].SetActiveRecursively(true);
									// Wraps the pool index, so the oldest object is reused when 40
									// have been placed.
									ethCnt = (ethCnt+1)%40;
									ethSet--;
									ethNum++;
								}
							}
						}
					}
					// Chip 1 never carries an obstacle, but always arcs its row with jumpTbl.
					if(n1==1){
						if(csGame.runDis > COIN_DIS){
							offv = m.MultiplyVector(new Vector3((Random.Range(0,2)==0)?-0.8f:0.8f,0,4.5f));
							Instantiate(coin[GetCoinNo()],v+offv,r);
						}
						float ethPos = GetEterLine();
						for(int q=0;q<10;q++){
							if(ethSet > 0 && ethNum < 39) {
								float hight = 0;
								if(q>=2 && q<=8)hight = jumpTbl[q-2];
								offv = m.MultiplyVector(new Vector3(ethPos,hight,q*2-10f));
								eth[ethCnt].transform.position = v + offv;
								eth[ethCnt].transform.rotation = r;
								eth[ethCnt].SetActiveRecursively(true);
								ethCnt = (ethCnt+1)%40;
								ethSet--;
								ethNum++;
							}
						}
					}
					if(n1>=2 && n1<=6 && csGame.runDis > COIN_DIS){
						float rotY = 0;
						// Chips 3 and 5 turn the coin offset by ±90° so it sits on the approach
						// side.
						if(n1==3)rotY=90;
						if(n1==5)rotY=-90;
						offv = csCmn.RotV3(new Vector3(0,2.5f,-10),rotY);
						Instantiate(coin[GetCoinNo()],v+offv,r);
					}
				}
			}
		}
	}

	/// <summary>
	/// 60% index 0, 30% index 1, 10% index 2.
	/// </summary>
	private int GetCoinNo() {
		int rnd = Random.Range(0,100);
		if(rnd<60)return 0;
		if(rnd<90)return 1;
		return 2;
	}

	/// <summary>
	/// 35% lane -0.8, 35% lane 0.8, and 30% centre 0.
	/// </summary>
	private float GetEterLine() {
		float ethPos = 0;
		int rnd = Random.Range(0,100);
		if(rnd<35)ethPos=-0.8f;
		else if(rnd<70)ethPos=0.8f;
		return ethPos;
	}

	private static void SetMapCip(int x,int y,int no,int ang) {
		SetMapCip(x,y,no,ang,0,false,false,false,false);
	}
	private static void SetMapCip(int x,int y,int no,int ang,bool afterT) {
		SetMapCip(x,y,no,ang,0,afterT,false,false,false);
	}
	private static void SetMapCipBoss(int x,int y,int no,int ang,bool obsOFF,bool boss) {
		SetMapCip(x,y,no,ang,0,false,obsOFF,boss,false);
	}
	private static void SetMapCipTuto(int x,int y,int no,int ang,int tuto) {
		SetMapCip(x,y,no,ang,tuto,false,false,false,(tuto==1));
	}
	/// <summary>
	/// Packs stage and kind as tens and units; for example, stgNo 1 with chip 4 stores 14, which
	/// FixedUpdate splits into 1 and 4. This also marks the cell pending and resets its turn flags.
	/// </summary>
	private static void SetMapCip(int x,int y,int no,int ang,int spNo,bool afterT,bool obsOFF,bool boss,bool tuto) {
		int id = GetMapID(x,y);
		mapN[id,0] = no + stgNo*10;
		mapN[id,1] = ang;
		mapN[id,2] = spNo;
		mapF[id,0] = true;
		mapF[id,1] = false;
		mapF[id,2] = false;
		mapF[id,3] = afterT;
		mapF[id,4] = obsOFF;
		mapF[id,5] = boss;
		mapF[id,6] = tuto;
		chipNum++;
	}

	/// <summary>
	/// Mirroring with left negates x offsets, turns straight chips by 180° and adds 2 to other chip
	/// kinds (3 becomes 5, 4 becomes 6).
	/// </summary>
	public static void MakeTutoMapCip(Vector3 pos,int no,bool left) {
		int mtX = (int)ClampFld(pos.x)/20;
		int mtZ = (int)ClampFld(pos.z)/20;
		int[,] tutoMap = tutoMap5;
		switch(no){
		case 0:
			tutoMap = tutoMap0;
			break;
		case 1:
			tutoMap = tutoMap1;
			break;
		case 2:
			tutoMap = tutoMap2;
			break;
		}
		// Row count: 20 values / 5 columns = 4 rows for tutoMap0.
		int tLen = tutoMap.Length/5;
		for(int i=0;i<tLen;i++){
			int x = tutoMap[i,0];
			int n = tutoMap[i,2];
			int ang = tutoMap[i,3];
			if(left){
				x*=-1;
				if(n==0){
					ang+=180;
				} else {
					n+=2;
				}
			}
			SetMapCipTuto(mtX+x,mtZ+tutoMap[i,1],n,ang,tutoMap[i,4]);
		}
	}

	/// <summary>
	/// Wraps into 0..19; for example, -1 becomes 19 and 21 becomes 1.
	/// </summary>
	private static int ClampMap(int pos) {
		if(pos < 0)pos += (-pos/20+1)*20;
		return pos%20;
	}

	/// <summary>
	/// Returns the offset inside a cell, 0..20; for example, -5 becomes 15 and 45.5 becomes 5.5.
	/// </summary>
	private static float ClampMap(float pos) {
		if(pos < 0){
			int addPos = (((int)-pos)/20+1)*20;
			return pos + addPos;
		}
		int decPos = ((int)pos)/20*20;
		return pos - decPos;
	}

	public static float ClampFld(float pos) {
		if(pos < 0){
			int addPos = (((int)-pos)/400+1)*400;
			return pos + addPos;
		}
		int decPos = ((int)pos)/400*400;
		return pos - decPos;
	}

    public static int GetMapID(Vector3 pos){
		return GetMapID((int)ClampFld(pos.x)/20,(int)ClampFld(pos.z)/20);
	}

	/// <summary>
	/// Both axes wrap first, so id stays in 0..399.
	/// </summary>
	public static int GetMapID(int x,int z){
		return ClampMap(x)+ClampMap(z)*20;
	}

	public static int GetMapNo(int id){
		return mapN[id,0]%10;
	}

	public static bool IsTurn(int id){
		return mapF[id,1];
	}
	
	public static void TurnOn(int id){
		mapF[id,1]=true;
	}
	
	public static bool IsTurnOK(int id){
		return mapF[id,2];
	}
	
	public static void TurnOKOn(int id){
		mapF[id,2]=true;
	}

	/// <summary>
	/// Reading consumes the flag, so a second call returns false.
	/// </summary>
	public static bool IsBossBofore(int id){
		bool ret = mapF[id,4];
		mapF[id,4]=false;
		return ret;
	}

	public static bool IsTuto(int id){
		bool ret = mapF[id,6];
		mapF[id,6]=false;
		return ret;
	}

	/// <summary>
	/// Shifts negatives before truncating so they round downward; for example, -5 becomes -25/20 =
	/// -1, while 5 gives 0.
	/// </summary>
	public static int ConvFPos2MPos(float fp) {
		fp -= (fp < 0) ? 20 : 0;
		return ((int)fp)/20;
	}

	public static int GetMCenterPos(float fp) {
		return ConvFPos2MPos(fp)*20+10;
	}

	/// <summary>
	/// Gives the position relative to the cell centre, in -10..10, with y flattened to 0.
	/// </summary>
	public static Vector3 ConvMapCipPos(Vector3 pos) {
		pos.x = ClampMap(pos.x) - 10;
		pos.y = 0;
		pos.z = ClampMap(pos.z) - 10;
		return pos;
	}

	/// <summary>
	/// Plans up to 16 cells starting two cells ahead along ang. Each batch resets obsNum and, with
	/// 50% chance, grants an ethSet budget of 15..20.
	/// </summary>
	public static void MakeMapCip(Vector3 pos, int ang) {
		obsNum = 0;
		ethSet = 0;
		if(Random.Range(0,100)<50) {
			ethSet = Random.Range(15,21);
		}
		int mtX = (int)ClampFld(pos.x)/20;
		int mtZ = (int)ClampFld(pos.z)/20;
		int dir_x=0,dir_z=0;
		switch(ang){
		case 0:
			dir_x=0;
			dir_z=1;
			break;
		case 90:
			dir_x=1;
			dir_z=0;
			break;
		case 180:
			dir_x=0;
			dir_z=-1;
			break;
		case 270:
			dir_x=-1;
			dir_z=0;
			break;
		}
		mtX += dir_x*2;
		mtZ += dir_z*2;
		for(int i=0;i<16;i++){
			int rnd = Random.Range(0,100);
			int[] srGp = (chipNum<21) ? stgRate0 : stgRate1;
			// Once more than 24 chips have been placed, the roll 99 always reaches the chip 7
			// branch via stgRate1.
			if(chipNum>24)rnd=99;
			// The last step forces a turn chip, so the batch cannot run past 16 cells.
			if(i==15)rnd=Random.Range(srGp[1],srGp[3]);
			if(rnd<srGp[0]){
				// In stage 0 there is a 10% chance of a two-cell pair: an obsOFF cell, then a boss
				// cell; i++ accounts for the extra cell.
				if(stgNo==0 && i<=13 && Random.Range(0,100)<10){
					SetMapCipBoss(mtX,mtZ,0,ang,true,false);
					mtX+=dir_x;
					mtZ+=dir_z;
					i++;
					SetMapCipBoss(mtX,mtZ,0,ang,false,true);
				} else {
					SetMapCip(mtX,mtZ,0,ang);
				}
			} else if(rnd<srGp[1]){
				// The first cell of a batch is never chip 1.
				SetMapCip(mtX,mtZ,(i>0)?1:0,ang);
			} else if(rnd<srGp[2]){
				// A turn chip marks the next cell sideways as afterT and ends the batch.
				switch(ang){
				case 0:
					SetMapCip(mtX,mtZ,4,0);
					SetMapCip(mtX+1,mtZ,0,90,true);
					break;
				case 270:
					SetMapCip(mtX,mtZ,5,0);
					SetMapCip(mtX,mtZ+1,0,0,true);
					break;
				case 90:
					SetMapCip(mtX,mtZ,3,0);
					SetMapCip(mtX,mtZ+1,0,0,true);
					break;
				}
				return;
			} else if(rnd<srGp[3]){
				switch(ang){
				case 0:
					SetMapCip(mtX,mtZ,2,0);
					SetMapCip(mtX-1,mtZ,0,270,true);
					break;
				case 90:
					SetMapCip(mtX,mtZ,3,0);
					SetMapCip(mtX,mtZ+1,0,0,true);
					break;
				case 270:
					SetMapCip(mtX,mtZ,5,0);
					SetMapCip(mtX,mtZ+1,0,0,true);
					break;
				}
				return;
			} else if(rnd<srGp[4]){
				// Chip 6 at yaw 0 opens exits on both sides.
				if(ang==0){
					SetMapCip(mtX,mtZ,6,0);
					SetMapCip(mtX+1,mtZ,0,90,true);
					SetMapCip(mtX-1,mtZ,0,270,true);
					return;
				} else {
					SetMapCip(mtX,mtZ,0,ang);
				}
			} else {
				// Chip 7 is stored with the current stage before stgNo toggles, so the chips after
				// it use the other stage row.
				SetMapCip(mtX,mtZ,7,ang,true);
				chipNum=0;
				stgNo^=1;
			}
			mtX+=dir_x;
			mtZ+=dir_z;
		}
	}

	public static void DecEtherNum() {
		if(ethNum>0)ethNum--;
	}
}
