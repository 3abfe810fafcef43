/*
 * Runs a dice-rolling scene on Android: it restores saved tables, dice and history in Awake, lays
 * out the camera, walls and plane for portrait or landscape, and switches between roll, pause and
 * menu modes. Update turns keys and touches into actions: adding or removing dice, kicking,
 * dragging or freezing a die, swiping the table background, and rolling on a double tap.
 * FixedUpdate turns the accelerometer into gravity and shake rolls. Every roll ends in the Results
 * coroutine, which waits until the dice stop, rerolls unreadable dice, sums the group values and
 * appends a line to a history capped at 100 entries. Commands and preferences arrive as strings in
 * JavaMessage, and calls go back through the activity object jo, which launch must set before
 * SetMode or vibrate run.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class demo : MonoBehaviour {
    /// <summary>
    /// loadState deletes every PlayerPrefs key when the stored bundle_version differs from this
    /// value, so changing it discards all saved tables, dice and history on the next launch.
    /// </summary>
    public const int CODE_VERSION = 3;                  // preferences version code
    public const int MAX_DICE_NUMBER = 120;             // max dice number in pool
    /// <summary>
    /// The mode field holds one of these values; SetMode handles ROLL, PAUSE and MENU, and
    /// MODE_REMOVE is only checked when returning to ROLL.
    /// </summary>
    public const int MODE_PAUSE = 1;                    // mode "Pause"
    public const int MODE_ROLL = 2;                     // mode "Roll"
    public const int MODE_REMOVE = 3;                   // mode "Remove dice"
    public const int MODE_MENU = 4;                     // mode "Menu"

    // Public
    public static int adsHeight = 0;

    /// <summary>
    /// Starts at 0, which matches no mode constant, until Start sets MODE_ROLL, so touch handling
    /// in Update does nothing before then.
    /// </summary>
    public static int mode = 0;
    /// <summary>
    /// Active table number, used as a key of tables.tableList; F6 cycles it through 1..7.
    /// </summary>
    public static int table = 1;

    /// <summary>
    /// Previous accelerometer sample and the change since it, updated each physics step by the
    /// shake check in FixedUpdate.
    /// </summary>
    public static Vector3 pacc = Vector3.zero;
    public static Vector3 diff = Vector3.zero;
    private bool isAds = false;

    public static float vibro_time = Time.time;
    public static float sound_time = Time.time;

    /// <summary>
    /// Set at the end of btnPress and cleared by btnRelease, so holding a button adds or removes
    /// only one die.
    /// </summary>
    private bool isPlusBtnPressed;
    private bool isMinusBtnPressed;

    /// <summary>
    /// True while the Wait coroutine polls for dice to stop; while it is set, new rolls skip the
    /// blind draw and start no second Results.
    /// </summary>
    public static bool waiting = false;

    /// <summary>
    /// Double-tap state: the first tap on empty space stores its time, and a second tap within 0.5
    /// s rolls.
    /// </summary>
    private float tapTm;
    private bool tapped = false;

    public static bool paused = false;
    /// <summary>
    /// Time scale saved on pause or menu and restored by SetMode(MODE_ROLL) and by F12.
    /// </summary>
    private float ts;

	/// <summary>
	/// Unit gravity direction, multiplied by gravStrength; FixedUpdate rewrites it from the
	/// accelerometer while useGravity is on.
	/// </summary>
	Vector3 gravity = new Vector3(0, -1.0f, 0);
    private Vector3 dir;
    private bool useGravity = true;
    /// <summary>
    /// Set by parsePrefs from field 5 through the table {10, 50, 100}, so index 0 gives 10 and
    /// index 2 gives 100.
    /// </summary>
    private int gravStrength = 70;
    /// <summary>
    /// Screen size in pixels, refreshed by orientScreen and used for layout ratios and swipe
    /// thresholds.
    /// </summary>
    private int w = Screen.width;
    private int h = Screen.height;
    public static bool useVibration = true;
    public static int dieSize = 5;
    public static bool useShake = true;
    public static bool useReshake = true;
    /// <summary>
    /// When true, a tap on a die toggles its freeze instead of kicking it.
    /// </summary>
    private bool useFreeze;
    public static bool useSound = true;
    private bool showFullInfo = true;
    private bool rollByDoubleTap = true;
    private bool useFreezeByLongTap = true;
    private bool DontShowRemoveAdsOpt = false;

    public Dice dice;
    public tables tbl;
    public diceMenu dm;
    public Texture adsplace;

    private string selname;
    private Vector2 touchStartPos;
    private float touchStartTime;

    private TextMesh txt1;
    public GameObject p_sel;
    public GameObject btn;
    public LinkedSpriteManager spriteMan;
    /// <summary>
    /// Plane scale captured once in Start; orientScreen always scales from this base, so repeated
    /// rotations do not compound.
    /// </summary>
    private Vector3 pSize;
    public GameObject plane;
    public GameObject wall1;
    public GameObject wall2;
    public GameObject wall3;
    public GameObject wall4;
    public GameObject rollCamera;
    public GameObject pausdPanel;
    public GameObject menuPanel;
    public GameObject dicePanel;
    public GameObject floor;
    /// <summary>
    /// World point at the top-right viewport corner, at depth 33 in portrait or 63 in landscape.
    /// </summary>
    public static Vector3 urBound;

    private Vector3 F = Vector3.zero;
    /// <summary>
    /// Each entry is "details##total##time"; the list is joined with ';' for PlayerPrefs and
    /// openHistory and holds at most 100 entries.
    /// </summary>
    private List<string> history = new List<string>();
    protected Dictionary<string, Sprite> controlsSprites = new Dictionary<string, Sprite>();

    public static bool showTotal = true;
    public static bool useNarrowScreen = true;
    private int highlightSuccesses = 0;
    public static float trLevel = 1.0f;
    private bool showDate = false;

    public static bool newRoll = true;

    public static float rollTm=0f;
	/// <summary>
	/// Threshold compared with the squared shake vector in FixedUpdate; parsePrefs sets it from
	/// field 16 (1..10), so 1 gives 2.0 (least sensitive) and 10 gives 0.05.
	/// </summary>
	private float accelSens = 0.5f;
    public static string theme = "_s";
    /// <summary>
    /// 1 means portrait, 0 landscape and 2 autorotate, as parsePrefs applies it.
    /// </summary>
    private int scrOrient = 1;


    /// <summary>
    /// Layout currently applied; Update compares it with the screen's aspect and calls orientScreen
    /// only when the two disagree.
    /// </summary>
    public static bool p_mode = true;
    /// <summary>
    /// Positions the camera, walls and plane for the current screen, reading the screen size fresh
    /// each call.
    /// </summary>
    private void orientScreen(bool pmode)
    {
        w = Screen.width;
        h = Screen.height;

        if(pmode)
        {
            plane.transform.eulerAngles = new Vector3 (0.0f, 180, 0.0f);

            p_mode = true;
            // portrait mode
            rollCamera.camera.fieldOfView = 56;
            rollCamera.transform.position = new Vector3(0.0f, 30f, 0.0f);

            wall1.transform.eulerAngles = new Vector3 (25.4f, 0, 0);
            wall2.transform.eulerAngles = new Vector3 (-17, 90, 0);
            wall3.transform.eulerAngles = new Vector3 (-27.4f, 0, 0);
            wall4.transform.eulerAngles = new Vector3 (17, 90, 0);
            wall2.transform.localPosition = new Vector3(9.4f, 2, 0);
            wall4.transform.localPosition = new Vector3(-9.4f, 2, 0);
            // The plane width follows the aspect ratio: 1080x1920 gives 1080/(1920*0.6) ≈ 0.94
            // times the base x scale.
            plane.transform.localScale = new Vector3(pSize.x * w/(h * 0.6f), pSize.y, pSize.z);

            wall1.transform.position = new Vector3(0f, 2f, -10.36f);
            // The far wall moves inward by the ad band's share of the screen: adsHeight 100 on h
            // 1920 gives z = 15.36 - 1.6 = 13.76.
            wall3.transform.position = new Vector3(0.0f, 2f, (15.36f -30.72f*adsHeight/h));
            urBound = rollCamera.camera.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, 33f));
            // Floor height follows die size, matching what parsePrefs sets.
            floor.transform.position = new Vector3(0.0f, 3.5f + dieSize, 0.0f);
        }
        else
        {
            plane.transform.eulerAngles = new Vector3 (0.0f, 90, 0.0f);

            rollCamera.camera.fieldOfView = 28;
            // Translate raises the camera 30 units from its current position, whereas the portrait
            // branch sets an absolute position.
            rollCamera.transform.Translate(new Vector3(0.0f, 30f, 0.0f),Space.World);
            p_mode = false;
            // landscape mode
            wall1.transform.eulerAngles = new Vector3 (-9.1f, 0, 0);
            wall2.transform.eulerAngles = new Vector3 (13.8f, 90, 0);
            wall3.transform.eulerAngles = new Vector3 (9.1f, 0, 0);
            wall4.transform.eulerAngles = new Vector3 (-13.8f, 90, 0);
            wall2.transform.localPosition = new Vector3(0, 2, 14.8f);
            wall4.transform.localPosition = new Vector3(0, 2, -14.8f);

            if(isAds){
                wall1.transform.localPosition = new Vector3(10f - 20f*adsHeight/h, 2f, 0f);
            }
            if(useNarrowScreen){
                wall1.transform.localPosition = new Vector3(3f+5.1f, 2f, 0f);
                wall3.transform.localPosition = new Vector3(-7.5f + 20f*adsHeight/h, 2f, 0f);
            }
            else{
                wall1.transform.localPosition = new Vector3(10f, 2f, 0f);
                wall3.transform.localPosition = new Vector3(-10f + 20f*adsHeight/h, 2f, 0f);
            }

            // The plane is widened 1.5 times in x and stretched in z by the aspect ratio:
            // 1920x1080 gives about 1.78.
            plane.transform.localScale = new Vector3(pSize.x * 1.5f, pSize.y, pSize.z * (1f*w/h));
            urBound = rollCamera.camera.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, 63f));
        }
    }
    /// <summary>
    /// Runs after Awake has loaded state. It captures the plane's base scale before any layout,
    /// disables screen sleep, lays out portrait (Update re-lays out if the screen is wider), binds
    /// the Java activity and enters roll mode.
    /// </summary>
    void Start () {

        pSize = plane.transform.localScale;
        Screen.sleepTimeout = 0;
        Screen.autorotateToPortrait = true;
        setScreenOrientation(true);
        launch();

        mode = MODE_ROLL;
    }

    /// <summary>
    /// Leaving pause or menu hides that panel and restores the saved time scale, and entering pause
    /// or menu freezes time and shows the floor. Every call, including the switch back to roll,
    /// tells the activity the new mode; a switch to roll also starts a fresh Results tally.
    /// </summary>
    public void SetMode(int pMode)
    {
        switch (pMode)
        {
            case MODE_ROLL:
                if(mode == MODE_PAUSE) {
                    pausdPanel.SetActiveRecursively(false);
                } else if(mode == MODE_MENU) {
                    menuPanel.SetActiveRecursively(false);
                }
                Time.timeScale = ts;
                if(mode == MODE_REMOVE) dice.unsetRemoveMode(table);
                floor.active = false;
                StartCoroutine("Results");
                break;
            case MODE_PAUSE:
                // pause
                ts = Time.timeScale;
                Time.timeScale = 0;
                pausdPanel.SetActiveRecursively(true);
                floor.active = true;
                break;
            case MODE_MENU:
                // ts is only captured when it is still 0, so going from pause to menu keeps the
                // scale saved by the pause instead of the 0 now in effect.
                if(ts == 0)
                    ts = Time.timeScale;
                Time.timeScale = 0;
                if(mode == MODE_PAUSE) {
                    pausdPanel.SetActiveRecursively(false);
                }
                menuPanel.SetActiveRecursively(true);
                if(adsHeight == 0 || DontShowRemoveAdsOpt == true)  {
                    // GameObject.Find only finds active objects, so this must come after menuPanel
                    // has been activated.
                    GameObject.Find("_removeadsBtn").SetActiveRecursively(false);
                }
                floor.active = true;
                break;
        }
        mode = pMode;
        jo.Call("setMode", new object[] {mode});
    }
    /// <summary>
    /// msg is ignored; the activity receives the whole history as one ';'-joined string.
    /// </summary>
    public void openHistory(string msg){
		jo.Call("openHistory", new object[]{ string.Join(";", history.ToArray())});
    }
    /// <summary>
    /// Returning to roll mode also closes the menu that chose the background.
    /// </summary>
    public void setTableBG(string BG){
        tbl.setTableBG(BG);
        SetMode(MODE_ROLL);
    }
	public void setDiceColor(string clr){
		Dice2.color = clr;
        dice.recolorDiceOnTable(table, clr);
        SetMode(MODE_ROLL);
	}
    /// <summary>
    /// Int32.Parse throws on a non-integer string; wall3 is recomputed with the same formula as the
    /// portrait layout.
    /// </summary>
    void  setAds(string adsHeight){
        demo.adsHeight = Int32.Parse(adsHeight);
        wall3.transform.position = new Vector3(0.0f, 2f, (15.36f -30.72f*demo.adsHeight/h));
    }

		// Java messaging
		private void JavaMessage(string message) {
            // Known command strings are handled here; any other message is treated as the
            // ';'-separated preferences record. "dice_select" and "enable_menu" do nothing. Escape
            // closes an open dice menu before it pauses.
            if(message == "dice_select"){
            }else if(message == "enable_menu"){
                return;
            }else if(message == "clear_history"){
                history.Clear();
            }else if (message == "menu_pressed") {
                    if(mode == MODE_ROLL || mode == MODE_PAUSE)  {
                        SetMode(MODE_MENU);
                    } else if(mode == MODE_MENU) {
                        SetMode(MODE_ROLL);
                    }
            } else if (message == "escape_pressed"){
                if(mode == MODE_ROLL && !dm.isActive())  {
                    SetMode(MODE_PAUSE);
                } else if(mode == MODE_ROLL && dm.isActive()) {
                    StartCoroutine(crtHideDiceMenu());
                } else if(mode == MODE_MENU || mode == MODE_PAUSE) {
                    SetMode(MODE_ROLL);
                }
            } else {
                parsePrefs(message);
            }
        }
    public static void vibrate(){
        jo.Call("vibrateOnColl");
    }

    /// <summary>
    /// Unity's player class and its current Android activity, set once in launch; every jo.Call
    /// depends on it.
    /// </summary>
    private static AndroidJavaClass jc;
    private static AndroidJavaObject jo;
    public static void launch(){
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("Launch");
	}

	/// <summary>
	/// State is saved on both quit and pause, so an app killed in the background keeps its latest
	/// tables.
	/// </summary>
	public void OnApplicationQuit(){

		SaveState();
	}
	public void OnApplicationPause(){
		SaveState();
	}
	/// <summary>
	/// The keys written here must match those read in loadState; the history entries are joined
	/// with ';', so an entry containing ';' would be split on reload.
	/// </summary>
	private void SaveState() {
		string tableState = tbl.getTablesState();
        string diceTypes = dice.getDiceTypes();
        string tablesBgState = tbl.getBGs();

		PlayerPrefs.SetString("diceColor", Dice2.color);
        PlayerPrefs.SetString("tables", tableState);
        PlayerPrefs.SetString("dice_types", diceTypes);
        PlayerPrefs.SetString("tables_BG", tablesBgState);
        PlayerPrefs.SetString("dGroups", dice.getDiceGroups());
        PlayerPrefs.SetInt("active_table", demo.table);
		PlayerPrefs.SetInt("bundle_version", CODE_VERSION);
        PlayerPrefs.SetString("cTables", dice.getCurrentTables());
        PlayerPrefs.SetString("sTables", tbl.getSavedTables());
        PlayerPrefs.SetString("history", string.Join(";",history.ToArray()));
	}
    private void loadState() {
		// invalid app protocol version string ->
		// remove all previously saved preferences
        if(PlayerPrefs.GetInt("bundle_version") != CODE_VERSION)
        {
	        PlayerPrefs.DeleteAll();
        }
		
		// loading game state
		Dice2.color = PlayerPrefs.GetString("diceColor", "red");

        string diceTypes = PlayerPrefs.GetString("dice_types");
        string diceGroups = PlayerPrefs.GetString("dGroups");
        string diceState = PlayerPrefs.GetString("dice");
        string tableState = PlayerPrefs.GetString("tables");
        string BGState = PlayerPrefs.GetString("tables_BG");

        dice.loadDiceTypes(diceTypes);
        tbl.loadSavedTables(PlayerPrefs.GetString("sTables"));
        tbl.loadBGs(BGState);
        dice.loadDiceGroups(diceGroups);
        tbl.loadTablesState(tableState);
        dice.loadCurrentTables(PlayerPrefs.GetString("cTables"));
		// Runs last because it walks tables.tableList and enables the dice on the chosen table, so
		// tables and dice must already be loaded.
		setActiveTable(PlayerPrefs.GetInt("active_table", 1));

        // RemoveEmptyEntries makes an empty stored string give an empty list instead of one blank
        // entry.
        history = new List<string>(PlayerPrefs.GetString("history").Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// Loads the state before Start runs, so the first layout and roll mode see the restored
    /// tables; tbl is always replaced by a new instance here.
    /// </summary>
    void Awake() {
		tbl = new tables();

		loadState();
    }

	/// <summary>
	/// Disables the dice on every other table, enables those on newTable, then recomputes the
	/// total.
	/// </summary>
	void setActiveTable(int newTable){
        
        tbl.setActiveTable(newTable);
        foreach(KeyValuePair<int, table> pair in tables.tableList){
            if (pair.Key != newTable) dice.disableDice(pair.Key);
        }
        dice.enableDice(newTable);
        
		StartCoroutine("Results");
	}

    /// <summary>
    /// Fields by index: 0 gravity, 1 vibration, 2 sound, 3 freeze, 4 shake, 5 gravity strength, 6
    /// background, 7 full info, 8 die size, 11 total, 12 double tap, 13 highlight, 14 narrow
    /// screen, 15 date, 16 sensitivity, 17 orientation. Fields 0 to 5 are parsed unconditionally,
    /// so a shorter or non-numeric record throws.
    /// </summary>
    void parsePrefs(string prefs)
    {
        String[] str = prefs.Split(';');
        if(str.Length > 8 && str[8] != null) dieSize = Int32.Parse(str[8]);
        dice.resizeDice();
        floor.transform.position = new Vector3(0.0f, 3.5f + dieSize, 0.0f);

        var gravs = new[] { 10, 50, 100 };
        gravStrength = gravs[Int32.Parse(str[5])];

        useGravity = Int32.Parse(str[0]) == 1;
        // With accelerometer gravity off, gravity is fixed straight down at the chosen strength;
        // with it on, FixedUpdate overwrites gravity every step.
        if(!useGravity) {
            gravity = new Vector3(0f, -1f, 0f);
            Physics.gravity = gravStrength * gravity; 
        }
        useFreeze = Int32.Parse(str[3]) == 1;
        if(!useFreeze) {
            dice.unfreezeAllDice();
        }

        useShake = Int32.Parse(str[4]) == 1;
        useVibration  = Int32.Parse(str[1]) == 1;
        if(str.Length > 7 && str[7] != null) showFullInfo = Int32.Parse(str[7]) == 1;
        if(str.Length > 12 && str[12] != null) rollByDoubleTap = Int32.Parse(str[12]) == 1;
        if(str.Length > 13 && str[13] != null) highlightSuccesses = Int32.Parse(str[13]);
        if(str.Length > 6 && str[6] != null) {
            // A value of 0 keeps the current background.
            if(Int32.Parse(str[6]) > 0)tbl.setTableBG(str[6]);
        }
        useSound = Int32.Parse(str[2]) == 1;
        if(str.Length > 11 && str[11] != null) showTotal = Int32.Parse(str[11]) == 1;
        if(str.Length > 14 && str[14] != null) useNarrowScreen = Int32.Parse(str[14]) == 1;
        if(str.Length > 15 && str[15] != null) showDate = Int32.Parse(str[15]) == 1;

        var iSens = new[] { 2.0f, 1.5f, 1.0f, 0.7f, 0.5f, 0.3f, 0.2f, 0.15f, 0.1f, 0.05f };
        // Example: "3" selects iSens[2] = 1.0; a value outside 1..10 throws
        // IndexOutOfRangeException.
        if(str.Length > 16 && str[16] != null) accelSens = iSens[Int32.Parse(str[16]) - 1];
        
        if(str.Length > 17 && str[17] != null) {
  		    scrOrient = Int32.Parse(str[17]);
            Debug.Log("newScrOrient" + scrOrient);
  		    // Only the screen orientation is changed here; Update then sees the new aspect and
  		    // re-runs orientScreen.
  		    if(scrOrient == 1 && !p_mode) {
  	            Screen.orientation = ScreenOrientation.Portrait;
  	            Screen.autorotateToPortrait = true;
  		    } else if(scrOrient == 0 && p_mode) {
  		        Screen.orientation = ScreenOrientation.LandscapeLeft;
  		        Screen.autorotateToLandscapeLeft = true;
  		    } else if(scrOrient == 2) {
                Screen.orientation = ScreenOrientation.AutoRotation;
            } 
        }

    }
    void  setScreenOrientation(bool rotateToPortrait)
    {
        orientScreen(rotateToPortrait);
    }
	public void settings() {
		jo.Call("Settings");
	}
	public void setDiceColor() {
		jo.Call("setDiceColor");
	}
    public void setBackground() {
		jo.Call("setBackground");
	}
	public void removeAds(){
		jo.Call("removeAds");
	}
	public void openHelp() {
		jo.Call("showHelp");
	}
	public void exitPressed() {
		Application.Quit();
	}

    void Update () {

    	// Re-lays out the scene only when the aspect disagrees with the current layout.
    	if (Screen.height < Screen.width && p_mode)
		{
            setScreenOrientation(false);
		}
		else if(Screen.height > Screen.width && !p_mode)
		{
			setScreenOrientation(true);
		}

        if (Input.GetKeyDown (KeyCode.Escape))
        {
			// Escape pauses while rolling and quits while paused; in menu mode Update ignores it.
			if(mode == MODE_ROLL) {
				SetMode(MODE_PAUSE);
			} else if(mode == MODE_PAUSE) {
				Application.Quit();
			}
		}

        // Same roll as a double tap; return skips touch handling for this frame.
        if(Input.GetKeyDown (KeyCode.F10)) {
			if(!waiting) dice.makeBlindDraw(table);
            dice.randomRoll(table);
			if(!waiting) StartCoroutine("Results");
            
            return;
        }
        if(Input.GetKeyDown (KeyCode.F11)) {
            dice.randomRoll(table);
			if(!waiting) StartCoroutine("Results");
        }
        // Restores the table saved under "tbl1" by F3; the Dictionary indexer throws
        // KeyNotFoundException if nothing is saved yet.
        if(Input.GetKeyDown (KeyCode.F5)) {
            string key =  "tbl1";
            dice.removeDiceOnTable(table);
            dice.setDiceOnTable(table, tables.savedTables[key][0]);
			tbl.setTableBG(tables.savedTables[key][1]);
        }
        if(Input.GetKeyDown (KeyCode.F3)) {
            string key =  "tbl1";
            if(!tables.savedTables.ContainsKey(key)) {
                tables.savedTables.Add(key, new string[]{dice.getDiceOnTable(table), tables.tableList[table].textureName});
            } else {
                tables.savedTables[key] = new string[]{dice.getDiceOnTable(table), tables.tableList[table].textureName};
            }
        }
        // F12 is checked twice, so one press both toggles the time scale and resets the camera.
        if(Input.GetKeyDown (KeyCode.F12)) {
            if(Time.timeScale > 0) {
                ts = Time.timeScale;
                Time.timeScale = 0;
            } else {
                Time.timeScale = ts;
            }
        }
        if(Input.GetKeyDown (KeyCode.F6)) {
			setActiveTable((table % 7) + 1);
        }
        if(Input.GetKeyDown (KeyCode.F12)) {
	        rollCamera.transform.position = new Vector3(0.0f, 30f, 0.0f);
		}

        // Press: if the dice menu is open and the ray from the "Camera" object misses it, the menu
        // closes and nothing else happens. Otherwise the plus and minus buttons are handled, a die
        // under the finger is remembered, and the touch's start position and time are recorded for
        // drag and long press.
        if(Input.GetMouseButtonDown(0) && mode == MODE_ROLL)
        {

            RaycastHit hit = onMenuPoint();
            if(dm.isActive()){
                if(hit.transform == null || hit.transform.tag != "diceMenu"){
                   StartCoroutine(crtHideDiceMenu());
                    return;
                }
            }
            
            hit = onPoint();
            if(hit.transform != null && hit.transform.tag == "button")
            {
                GameObject button = hit.transform.gameObject;
                

                switch(button.name)
                {
                  case "minus":
                        if (!isMinusBtnPressed)
                        {
                            dice.removeDie();
                            StartCoroutine(btnPress(button.name));
							if(!waiting) StartCoroutine("Results");
                        }
                        break;
                  case "plus":            
                        if (!isPlusBtnPressed)
                        {
                            // A button-added die is a "d6p-" type in the current dice color.
                            dice.addDie("d6p-" + Dice2.color);
                            StartCoroutine(btnPress(button.name));
							if(!waiting) StartCoroutine("Results");
                        }
                        break;
                }
            }
            if(hit.transform != null && hit.rigidbody && hit.transform.tag == "die" && !dm.isActive()){
                selname = hit.transform.name;
            }
            touchStartPos = Input.mousePosition;
            touchStartTime = Time.time;
        }
        else if(Input.GetMouseButtonUp(0) && mode == MODE_ROLL && !dm.isActive())
        {
            if(isPlusBtnPressed) StartCoroutine(btnRelease("plus"));
            if(isMinusBtnPressed) StartCoroutine(btnRelease("minus"));
            
            Vector2 touchDist = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - touchStartPos;

            // Without freeze mode, a tap (squared travel up to 7, under about 2.6 px) kicks the
            // die up; a longer drag only clears the selection and recounts.
            if(selname != null && !useFreeze)
            {
                GameObject dl = GameObject.Find(selname);
                Die ds = (Die)dl.GetComponent(typeof(Die));
                if(!ds.isFrozen && !dm.isActive())
                {
                    if(touchDist.sqrMagnitude > 7)
                    {
                        
                    }
                    else{
                        ds.kickDie(new Vector3(0f, 30f, 0f));
                    }
                    if(!waiting) StartCoroutine("Results");
                    selname = null;
                    return;
                }
            }

            // In freeze mode a tap toggles the die's freeze, unless that die is still rolling.
            if(selname != null && useFreeze && !dice.isRolling(selname))
            {
                dice.toggleDieFreeze( selname);
                selname = null;
                return;

            }


            // Horizontal swipe: at least 20% of the width across and at most 10% of the height up
            // or down. It cycles backgrounds 1..12, so a left swipe goes from 12 to 1 and a right
            // swipe from 1 to 12; textureName must parse as an integer.
            if((Mathf.Abs(touchDist.x/w) >= 0.2f) && (Mathf.Abs(touchDist.y/h) <= 0.1f))
            {
                int tableNum = Int32.Parse(tables.tableList[table].textureName);
                if(Mathf.Sign (touchDist.x) < 0) {
					tbl.setTableBG((tableNum % 12 + 1).ToString());
                } else {
					tbl.setTableBG(((tableNum>1) ? (tableNum - 1) : 12).ToString());
                }
            }
            else
            {

                RaycastHit hit = onPoint();
                if(hit.rigidbody == null)
                {
                    // The first tap, or one 0.5 s or more after the previous tap, only arms the
                    // double tap.
                    if(rollByDoubleTap && (tapped == false || (Time.time - tapTm) >= 0.5f))
                    {
                        tapTm = Time.time;
                        tapped = true;
                        return;
                    }

                    Vector3 tap = Camera.main.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                    if(rollByDoubleTap == false || (tapped == true && (Time.time - tapTm) < 0.5f))
                    {
                        // Rolls only for taps in the middle band, viewport y 0.1 to 0.9; with
                        // double tap off, any single tap in that band rolls.
                        if(tap.x >= 0f && tap.x <= 1f && tap.y >= 0.1f && tap.y <= 0.9f)
                        {
                            tapped = false;
							if(!waiting) dice.makeBlindDraw(table);
                            dice.randomRoll(table);
							if(!waiting) StartCoroutine("Results");
                            return;
                        }
                    }
                }
            }
            selname = null;
        } else if(Input.GetMouseButton(0) && mode == MODE_ROLL && !dm.isActive()){
            if(selname != null && !dm.isActive()) {
            Vector2 touchDist = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - touchStartPos;
                if(touchDist.sqrMagnitude>1000)
                {
                    GameObject dl = GameObject.Find(selname);
                    dl.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, rollCamera.transform.localPosition.y));
                    return;
                }
            }
            if(selname != null && Time.time - touchStartTime > 0.5f){
                
                dm.showMenu(Input.mousePosition, GameObject.Find(selname).GetComponent<Die>().isFrozen);
            }
        }
    }
    
    /// <summary>
    /// Shifts the button by (0.05, 0, -0.15), or -0.16 in z for minus; btnRelease applies the exact
    /// negative, so the button returns to its place.
    /// </summary>
    private IEnumerator btnPress(string btnName)
    {
        int steps = 1;

        if(btnName == "plus")
        {
            GameObject btn = GameObject.Find("plus");
            float dx = 0.05f;
            float dy = 0f;
            float dz = -0.15f;
            for(int i = 0; i<steps; i++) {
                btn.transform.Translate(new Vector3(dx/steps, dy/steps, dz/steps));
                yield return new WaitForSeconds(0.001f);
            }

            isPlusBtnPressed = true;
        }

        if(btnName == "minus")
        {
            GameObject btn = GameObject.Find("minus");
            float dx = 0.05f;
            float dy = 0f;
            float dz = -0.16f;
            for(int i = 0; i<steps; i++) {
                btn.transform.Translate(new Vector3(dx/steps, dy/steps, dz/steps));
                yield return new WaitForSeconds(0.001f);
            }
            
            isMinusBtnPressed = true;
        }

    }

    private IEnumerator btnRelease(string btnName)
    {
        int steps = 1;
        if(btnName == "plus")
        {
            GameObject btn = GameObject.Find("plus");

            float dx = -0.05f;
            float dy = 0f;
            float dz = 0.15f;
            for(int i = 0; i<steps; i++) {
                btn.transform.Translate(new Vector3(dx/steps, dy/steps, dz/steps));
                yield return new WaitForSeconds(0.001f);
            }

            isPlusBtnPressed = false;
        }
        
        if(btnName == "minus")
        {
            GameObject btn = GameObject.Find("minus");
            float dx = -0.05f;
            float dy = 0f;
            float dz = 0.16f;
            for(int i = 0; i<steps; i++) {
                btn.transform.Translate(new Vector3(dx/steps, dy/steps, dz/steps));
                yield return new WaitForSeconds(0.001f);
            }   
            
            isMinusBtnPressed = false;
        }
 
    }

    /// <summary>
    /// floor and wall3 are deactivated for the raycast so the ray reaches dice and buttons behind
    /// them. It uses the first touch, or else the mouse, and returns a default hit with a null
    /// transform when nothing is struck.
    /// </summary>
    RaycastHit onPoint(){
        if(floor != null) floor.active = false;
        if(wall3 != null) wall3.active = false;
        Vector3 vec;
        if(Input.touchCount > 0) vec = Input.touches[0].position;
        else vec = Input.mousePosition;
        RaycastHit hit = new RaycastHit();
        Ray ray = rollCamera.camera.ScreenPointToRay(vec);
        Physics.Raycast(ray, out hit);
        if(floor != null) floor.active = true;
        if(wall3 != null) wall3.active = true;
        return hit;
    }

    /// <summary>
    /// Same as onPoint, but casts from the "Camera" object to test hits on the dice menu.
    /// </summary>
    RaycastHit onMenuPoint(){
        var menuCamera = GameObject.Find("Camera");

        if(floor != null) floor.active = false;
        if(wall3 != null) wall3.active = false;
        Vector3 vec;
        if(Input.touchCount > 0) vec = Input.touches[0].position;
        else vec = Input.mousePosition;
        RaycastHit hit = new RaycastHit();
        Ray ray = menuCamera.camera.ScreenPointToRay(vec);
        Physics.Raycast(ray, out hit);
        if(floor != null) floor.active = true;
        if(wall3 != null) wall3.active = true;
        return hit;
    }

    public void loadBG(string bgName){
        tbl.setTableBG(bgName);
    }
    
    /// <summary>
    /// Casts from Camera.main without hiding the floor or wall3.
    /// </summary>
    RaycastHit onMainCameraPoint(){
        Vector3 vec = Input.mousePosition;
        RaycastHit hit = new RaycastHit();
        Ray ray = Camera.main.ScreenPointToRay(vec);
        Physics.Raycast(ray, out hit);
        return hit;
    }

    /// <summary>
    /// Device axes (x, y, z) map to world (-y, z, x). A zero reading keeps the previous gravity.
    /// </summary>
    void FixedUpdate(){
        
        dir = Input.acceleration;
        
        if(useGravity)
        {   
            if(dir.sqrMagnitude > 0)
    			gravity.Set(-dir.y, dir.z, dir.x);
			Physics.gravity = gravStrength*gravity; 
        }
        if(useShake && mode == MODE_ROLL)
		{

            diff = dir - pacc; 
            pacc = dir;
            F.Set(-diff.y, diff.z, diff.x);

            var breakpoint = 50f;
            // Shake: the change between samples, mapped the same way, must exceed accelSens in
            // squared length. A change of 0.8 on one axis gives 0.64, which exceeds the default
            // 0.5, so the dice roll.
            if(F.sqrMagnitude > accelSens) {
				if(!waiting) dice.makeBlindDraw(table);
                dice.randomRoll(table, breakpoint*new Vector3(-diff.y, -0.2f*(UnityEngine.Random.value + diff.z), diff.x));
				if(!waiting) StartCoroutine("Results");
            }
		}
    }
    /// <summary>
    /// Polls every 0.2 s until all dice on the active table stop, holding waiting true throughout.
    /// </summary>
    IEnumerator Wait() {
        waiting = true;
        yield return new WaitForSeconds (0.2f);
        while (dice.isRolling(table)) {
            yield return new WaitForSeconds (0.2f);
        }
        waiting = false;

    }

    /// <summary>
    /// Kicks the die again until getVal is non-negative; a negative value means no face could be
    /// read.
    /// </summary>
    private IEnumerator Reroll(RollingDie rDie){
        do{
            rDie.die.kickDie();
            yield return new WaitForSeconds (0.2f);
            while (dice.isRolling(table)) {
                yield return new WaitForSeconds (0.1f);
            }
        }while(rDie.die.getVal < 0);
    }
    /// <summary>
    /// Blanks the total while dice roll, then waits for them to stop unless another Wait is already
    /// running, in which case it yields once and counts right away. Values are 1-based indexes into
    /// Dice.dArray and Dice.dValues for each die type, and each group's values are summed into the
    /// total.
    /// </summary>
    private IEnumerator Results() {
        
        guitext.total = String.Empty;

        if(!waiting) yield return StartCoroutine("Wait");
        else yield return true;

  		string rollDetails =  String.Empty;

  		int total = 0;
        for(int i = 0; i < Dice.dGroups.Count; i++)
        {

  		    int grSumm = 0;
  	        int n = 0;
            List<string> s = new List<string>();
            List<int> v = new List<int>();
            foreach(KeyValuePair<string, RollingDie> rDie in Dice.diceList) {

                
                // Only awake dice of group i on the active table are counted.
                if(rDie.Value.grp != i) continue;
                if(rDie.Value.tableNum != table) continue;
                if(rDie.Value.sleeping == true) continue;
                int dv = rDie.Value.die.getVal;

                if(dv < 0 && useReshake && rDie.Value.sleep == false) {
                    yield return StartCoroutine(Reroll(rDie.Value));
                    dv = rDie.Value.die.getVal;
                }

                if(dv > -1) {
                    s.Add(Dice.dArray[rDie.Value.type][dv - 1]);
                    v.Add( Dice.dValues[rDie.Value.type][dv-1] );
                    n++;

                }                
            }
            if(n == 0) continue;

		    grSumm = v.Sum();
            total += grSumm;



        }
  		Dice.unsleepAllDice(table);
  		if(showTotal){
            guitext.total = total.ToString();
        } else {
	        guitext.total = String.Empty;
        }

        // Removing the oldest entry before adding keeps at most 100 entries; rollDetails stays
        // empty here, so each entry starts with "##".
        if(history.Count > 99) history.RemoveAt(0);

        history.Add(rollDetails + "##" + total + "##"+ (showDate==true ? System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt") : System.DateTime.Now.ToString("hh:mm:ss tt")));

    }

    /// <summary>
    /// Die-menu actions apply to the die held in selname; crtHideDiceMenu then clears it after 0.1
    /// s.
    /// </summary>
    public void onRollBtnPressed()
    {
        Debug.Log("Roll");
        if(selname != null)
            GameObject.Find(selname).GetComponent<Die>().kickDie(new Vector3(0f, 30f, 0f));

        StartCoroutine(crtHideDiceMenu());

    }
    public void onFreezeBtnPressed()
    {   
        if(selname != null)
            dice.toggleDieFreeze(selname);
        StartCoroutine(crtHideDiceMenu());
    }
    public void onColorBtnPressed()
    {
        jo.Call("setDieColor",new System.Object[] {selname});
        StartCoroutine(crtHideDiceMenu());
    }

    IEnumerator crtHideDiceMenu()
    {
        yield return new WaitForSeconds(0.1f);
        dm.hideMenu();
        selname = null;

    }
    /// <summary>
    /// msg is "dieName;color"; fewer than two fields throws IndexOutOfRangeException.
    /// </summary>
    public void setDieColor(string msg)
    {
        dice.recolorDie( msg.Split(';')[0], msg.Split(';')[1]);
    }
}
