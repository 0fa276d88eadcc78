/*
 * Runs the game's Flash-style interface as a finite state machine over six pages plus an idle Void
 * state: loading, start, in-game, reward, timeout reward and final reward. StartInterface
 * registers enter, exec and exit callbacks for each state. Each enter callback builds MovieClips
 * from the swf library, adds them to the overlay stage and wires their buttons, and the matching
 * exit callback removes them. Button handlers dispatch on the clicked clip's name into state
 * changes, popups or SendMessage calls to the game and sound managers. In game, a stack of popup
 * names pauses the master time source, except for tutorial popups. Progress is read from and
 * written to PlayerPrefs through the nested PlayerPersistentData.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SBS.Core;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.text;

public class BM3_Interface : FiniteStateMachine 
{
	/// <summary>
	/// Must equal the number of entries in LevelNames (16); PlayerPersistentData sizes its accuracy
	/// array from it, and NextLevel reports the end of the game when the level index reaches it.
	/// </summary>
	public static int LevelsCount = 16;
	/// <summary>
	/// Play order: the index into this array is the level index kept in player data, so index i
	/// loads scene LevelNames[i], and the scene names are not in numeric order.
	/// </summary>
	public static string[] LevelNames = new string[] 	{ "level_1","level_2", "level_3", "level_4", "level_12", 
														  "level_5", "level_16", "level_9", "level_6", "level_7", 
														  "level_14", "level_13", "level_8", "level_11", "level_15", "level_10" };
	
	//STATES
	public static int Void = -2;
	/// <summary>
	/// State ids registered with the state machine in StartInterface; Void has empty callbacks and
	/// serves as a neutral state to leave from.
	/// </summary>
	public static int Loading = -1;
	public static int StartPage = 0;
	public static int IngamePage = 1;
	public static int RewardPage = 2;
	public static int NegRewardPage = 3;
	public static int FinalRewardPage = 4;

	protected Stage stage;
	protected PlayerPersistentData playerData;
	protected BM3_Inputs inputs;
	protected BM3_GameManager gameManager;
	protected BM3_SoundsManager soundsManager;
	protected BM3_OffgameSoundsManager offgameSoundsManager;
	protected LocalizationUtils localizationUtils;
	
	/// <summary>
	/// Master time source total time at the most recent in-game button press, or -1 before any
	/// press.
	/// </summary>
	protected float lastClickPressTime = -1;
	
	bool started = false;

	// Offgame pages
	protected MovieClip mcOffgame;
	protected MovieClip mcRollPaperOffgame;
	protected MovieClip mcPopup;
	protected TextField tfLevelLabel;
	protected TextField tfTotalScoreLabel;
	protected TextField tfTotalScore;
		
	protected TextField tfTimeSavedLabel;
	protected TextField tfTimeSavedScore;
	protected TextField tfTimeSavedTime;
	
	protected TextField tfCurrentScoreLabel;
	protected TextField tfCurrentScore;
	
	protected TextField tfAccuracyLabel;
	protected TextField tfAccuracy;
	protected TextField tfAccuracyScore;
	
	
	// Buttons shared by all the offgame pages
	protected MovieClip btMenu;
	protected MovieClip btBack;
	protected MovieClip btNext;
	protected MovieClip btPrev;
	protected MovieClip btTryAgain;
	protected MovieClip btPlayAgain;
	protected MovieClip mcNorronorLogo;
	
	// Start Page
	protected MovieClip mcStartpage;
	protected MovieClip btPlaySP;
    protected MovieClip btContinueSP;
	protected MovieClip btMoreGames;
	protected MovieClip btHighscore;
	
	protected MovieClip mcLangFlags;
	protected MovieClip mcLanguageSelectorModule;
	public LangSelectorType langSelType = LangSelectorType.mono;

	protected MovieClip mcFlagMenuAnim;
	protected MovieClip mcFlagMenu;

	protected MovieClip mcFlagPopup;
	
	protected MovieClip mcBlackFade;
	/// <summary>
	/// Thirteen slots, filled from the children mcLang1..mcLang13 only when the selector type is
	/// menu or popup; each clip is parked on frame i+1, whose label is used as a language code.
	/// </summary>
	protected MovieClip[] mcLang = new MovieClip[13];
	
	protected int playButtonWidth = 80;
	protected int continueButtonWidth = 130;
	protected int playAgainButtonWidth = 160;
	protected int buttonsWidth = 160;
	protected int tryAgainButtonWidth = 140;
	
	// Reward Page
	protected MovieClip btContinue;
	/// <summary>
	/// Set from NextLevel in OnRewardEnter; true once the level just finished was the last one, so
	/// continuing leads to FinalRewardPage instead of loading a level.
	/// </summary>
	protected bool lastReward = false;
	protected TextField tfTryAgainLabel;
	
	// Ingame Page
	protected MovieClip mcIngame;
	protected MovieClip mcRollPaperIngame;
	
	protected MovieClip btAudio;
	protected MovieClip btSoundOff;
	protected MovieClip btSoundOn;
	protected MovieClip btHelp;
	protected MovieClip btPlay;
	protected MovieClip btPause;
	protected MovieClip btQuit;
	
	protected TextField tfScoreLabel;
	protected TextField tfScore;
	
	protected TextField tfTimeLabel;
	protected TextField tfTime;
	
	protected TextField tfLevel;
	
	protected MovieClip mcPopupIngame;
	protected MovieClip mcPopupTutorial;

	protected MovieClip btYes;
	protected MovieClip btNo;
	protected MovieClip btPlayPopup;
	protected MovieClip btPlayTutorial;
	
	protected MovieClip mcSvolaz;
	protected MovieClip mcSvolazCombo;
	
	protected bool dropActive = false;
	/// <summary>
	/// Becomes true once per in-game session when the timer turns red, so the colour is set only
	/// once; OnIngameEnter resets it.
	/// </summary>
	protected bool redTime = false;
	
	// Help
	protected string comboString = "";
	protected MovieClip mcOffgameHelp;
	protected MovieClip mcPopupOffgameHelp;
	protected MovieClip btHelpBack;
	protected MovieClip btHelpSoundOn;
	protected MovieClip btHelpSoundOff;
	protected MovieClip btHelpMenu;
	protected MovieClip btHelpHelp;
	
	//flyiers list per arrestarli;
	protected List<MovieClip> flyiersList = new List<MovieClip>();
	
	// Other things;
	protected string currentStateLabel;
	protected int totalGameScore;
	protected int timeSavedScore;
	
	/// <summary>
	/// Held from StartLevel until the loading coroutine finishes; OnLoadingEnter needs it non-null,
	/// and OnLoadingExit clears it.
	/// </summary>
	private StartLevelMessage startLevelMsg;
	
	public bool InputEnabled { get { return inputEnabled; } }
	/// <summary>
	/// Checked first by every click, enter and leave handler; LockInput and UnlockInput toggle it.
	/// </summary>
	protected bool inputEnabled = true;

	public PlayerPersistentData PlayerData { get { return playerData; } }

	public MovieClip Ingame { get { return mcIngame; } }

	public float LastClickPressTime { get { return lastClickPressTime; } }

	/// <summary>
	/// Popup names in display order; Last is the one on screen. Names containing "tutorial" neither
	/// pause nor resume the master time source.
	/// </summary>
	protected LinkedList<string> popups = new LinkedList<string>();

	/////////////////////////////////////////////
  	private IEnumerator DeferTutorialDone()
	{
		// Waits until the end of the frame so the removal happens after the current frame's input
		// handling, then removes the top popup only if it is still a tutorial.
		yield return new WaitForEndOfFrame();
		if( popups.Count > 0 && IsAPopupTutorial( popups.Last.Value ) ) {
			RemovePopup();
		}
	}
	
  	/// <summary>
  	/// Defers the removal through a coroutine rather than popping the popup immediately.
  	/// </summary>
  	private void TutorialDone()
	{
		StartCoroutine( DeferTutorialDone() );
	}
	
	/// <summary>
	/// Maps a selector name to LangSelectorType; any unrecognised string leaves langSelType
	/// unchanged.
	/// </summary>
	private void SetLangSelector( string selType ) 
	{
		switch( selType ) {
			case "eng"		:{ langSelType = LangSelectorType.eng;	 }break; 
			case "menu"		:{ langSelType = LangSelectorType.menu;  }break; 
			case "popup"	:{ langSelType = LangSelectorType.popup; }break; 
			case "mono"		:{ langSelType = LangSelectorType.mono;  }break; 
		}
	}
	
	/// <summary>
	/// Position of the loaded scene in the play order, or -1 when the scene is not listed in
	/// LevelNames.
	/// </summary>
	public int CurrentLevel { get { return Array.IndexOf( LevelNames, Application.loadedLevelName); } }
	
	
	/// <summary>
	/// Finds the managers, registers for localisation events and builds all states before the first
	/// State assignment, because the enter callbacks use these fields.
	/// </summary>
	void StartInterface()
	{
		playerData = new PlayerPersistentData();
		
		// All three managers are components on the single object tagged "GameManagers".
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_GameManager>();
		offgameSoundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_OffgameSoundsManager>();
		localizationUtils = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<LocalizationUtils>();
		
		Localizations.Instance.initialize();
		// Adds this object and the localisation helper's object to the listeners of the
		// Localizations singleton.
		Localizations.Instance.listeners.Add(gameObject);
		Localizations.Instance.listeners.Add(localizationUtils.gameObject);
		
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;

		// Empty callback reused for the enter, exec and exit slots of Void.
		Function MT = delegate(FiniteStateMachine.FSMObject self, float time) { };
		
		fsmObject.AddState(Void, MT, MT, MT );
	
		fsmObject.AddState(Loading, OnLoadingEnter, OnLoadingExec, OnLoadingExit );
		fsmObject.AddState( StartPage, OnStartEnter, OnStartExec, OnStartExit );
		fsmObject.AddState( IngamePage, OnIngameEnter, OnIngameExec, OnIngameExit );
		fsmObject.AddState( RewardPage, OnRewardEnter, OnRewardExec, OnRewardExit );
		fsmObject.AddState( NegRewardPage, OnNegRewardEnter, OnNegRewardExec, OnNegRewardExit );
		fsmObject.AddState( FinalRewardPage, OnFinalRewardEnter, OnFinalRewardExec, OnFinalRewardExit );
	
		started = true;
		// Passing through Void first means StartPage is entered from a state whose exit does
		// nothing.
		State = Void;
		State = StartPage;
	}

    /// <summary>
    /// Reached through SendMessage("StartLevel") from the button and keyboard handlers; the message
    /// must be stored before Loading is entered, because OnLoadingEnter reads it.
    /// </summary>
    private void StartLevel(StartLevelMessage msg)
    {
        startLevelMsg = msg;
        State = Loading;
    }

	/// <summary>
	/// A timeout ends on the negative page; every other game-over type shows the normal reward
	/// page.
	/// </summary>
	private void GoToReward()
	{
		if( gameManager.GameOverType == BM3_GameManager.GameOverTypes.Timeout ) {
			State = NegRewardPage;
		} else {
			State = RewardPage;
		}
	}

	/// <summary>
	/// Swaps the pause and play icons and freezes the flyers. In game, it shows "paused" only when
	/// the stack is empty or has a tutorial on top, so a quit or help popup is not covered.
	/// </summary>
	private void OnPause()
	{
		if(btPause != null) {
			btPause.visible = false;
			btPlay.visible = true;
		}
		PauseFlyiers();
		if(IngamePage == State)
		{
			if(popups.Count == 0 || true == IsAPopupTutorial(popups.Last.Value))
			{
				//Add Paused
				ShowPopup("paused");
			}
		}
	}
	/// <summary>
	/// Reverses OnPause's icon swap and restarts the flyer animations; it does not touch the popup
	/// stack.
	/// </summary>
	private void OnResume()
	{
		if(btPause != null)	{
			btPause.visible = true;
			btPlay.visible = false;
		}
		UnpauseFlyiers();
	}
	
	// Score Page
	private void UpdateScore(int score)
	{
		// tfScore exists only after the in-game page has been built, so updates that arrive
		// earlier are dropped.
		if(tfScore != null)	tfScore.text = score.ToString();
	}
	
	public void SetState(int state){
		State = state;
	}
	
	/// <summary>
	/// Builds a fresh offgame clip on every call and adds it to the stage, so the calling state's
	/// exit must remove mcOffgame. The label picks the roll-paper content. "loading" jumps straight
	/// to the resting frame, and any other label plays the intro until the "stop" label freezes it.
	/// </summary>
	public void InitOffgame(string offgameLabel)
	{
		mcOffgame = new MovieClip("Flash/bow_master.swf:mcOffgameClass");
    	stage.addChild(mcOffgame);
    	
    	MovieClip mcPopupOffgame = mcOffgame.getChildByName<MovieClip>("mcPopupOffgame");
    	mcRollPaperOffgame = mcPopupOffgame.getChildByName<MovieClip>("mcPopupOffgameText");
    	mcRollPaperOffgame.gotoAndStop(offgameLabel);
    	
    	if(offgameLabel.Equals("loading")){
    		mcPopupOffgame.gotoAndStop("stop");
    	}else{	// Step in
    		mcPopupOffgame.gotoAndPlay(1);
    		mcPopupOffgame.addFrameScript("stop", delegate(CEvent evt){
    											mcPopupOffgame.gotoAndStop("stop");
											});    // Step out
   		}
    	
    	InitNavBarButtons(mcOffgame);
    	
    	btMenu = mcOffgame.getChildByName<MovieClip>("btMenu");
    	SetupOffgameButton(btMenu);
    	
    	mcNorronorLogo = mcOffgame.getChildByName<MovieClip>("mcNorronorLogo");
    	// The hasEventListener guard keeps repeated calls from stacking click handlers on the same
    	// clip.
    	if(!mcNorronorLogo.hasEventListener(MouseEvent.CLICK)) mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
	}
	
	/// <summary>
	/// Parks the clip on "up" and attaches the offgame click, enter and leave handlers, adding each
	/// only if the clip does not already have a handler for that event.
	/// </summary>
	public void SetupOffgameButton(MovieClip mc, string txt = ""){
		mc.gotoAndStop("up");
		if(!mc.hasEventListener(MouseEvent.MOUSE_DOWN)) mc.addEventListener(MouseEvent.MOUSE_DOWN, OnOffgameBtnsClick);
		if(!mc.hasEventListener(MouseEvent.MOUSE_ENTER)) mc.addEventListener(MouseEvent.MOUSE_ENTER, OnOffgameBtnsEnter);
		if(!mc.hasEventListener(MouseEvent.MOUSE_LEAVE)) mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnOffgameBtnsLeave);
	}
	
	public void OnTranslationBtnsEnter(LocalizedButton bt) {}
	public void OnTranslationBtnsLeave(LocalizedButton bt) {}
	/// <summary>
	/// Handles clicks on localized buttons by the name of their clip, after the input gate, and
	/// plays the click sound for every click that passes.
	/// </summary>
	public void OnTranslationBtnsClick(LocalizedButton bt) {
		
		if(false == inputEnabled ) return;
		offgameSoundsManager.	SendMessage("PlayClick");
		
		switch(bt.mc.name)
		{
			case "btContinue":
            {
                if(lastReward)
                {
                    State = FinalRewardPage;
                }
                else
                {
                    // The level index has already been advanced by NextLevel in OnRewardEnter, so
                    // this loads the next level; goToStartPage false sends the loader straight to
                    // IngamePage.
                    gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
                }
                
                break;
            }
                
            case "btContinueSP":
            {
                gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
                break;
            }
                
			case "btPlayAgain":
			{
				State = StartPage;
				break;
			}
			
			case "btTryAgain":
			{
				State = IngamePage;
				break;
			}
			
			case "btBack": 
			{
				// On the start page Back closes the help overlay and rebinds the nav bar to the
				// start page's own buttons; on reward pages it hides the separate help layer.
				if(State == StartPage) {
					mcOffgame.visible = false;
					InitNavBarButtons(mcStartpage);
				} else if(State == RewardPage || State == NegRewardPage || State == FinalRewardPage) 
				{
					HideOffgameHelp();
				}
				break;
			}
                
			case "btPlaySP":
			{
				// Starting fresh clears and saves progress and zeroes the score; GetCurrentLevel
				// then returns 0, so the else branch loads LevelNames[0].
				playerData.Reset();
				playerData.Save();
				gameManager.Score = 0;
				
				// If the first level's scene is already loaded, play starts without reloading it.
				if(Application.loadedLevelName == LevelNames[0])
				{
					State = IngamePage;
					gameManager.SendMessage("NewSession");
				}
				else
				{
					gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
				}
				
				break;
			}
			
			case "btMoreGames":
            {
				Application.ExternalEval("window.open('http://www.norronor.com','_blank')");
				break;
			}
		}
	}
	
	/// <summary>
	/// Handles clicks for buttons wired by SetupOffgameButton and for the logo clips: it shows the
	/// pressed frame, plays the click sound, then dispatches on the clip's name.
	/// </summary>
	public void OnOffgameBtnsClick( CEvent evt )
	{
		if(false == inputEnabled ) return;
		MovieClip mc  = evt.currentTarget as MovieClip;
		mc.gotoAndStop("dn");
		offgameSoundsManager.	SendMessage("PlayClick");
		
		switch(mc.name){
			case "btMenu": {
				State = StartPage;
			} break;
			
			case "mcNorronorLogo":
			case "mcNorronor": {
				// The logo opens an external page only outside the in-game page.
				if( State != IngamePage ) {
					Application.ExternalEval("window.open('http://www.norronor.com','_blank')");
				}
			} break;
			
			case "btHighscore": {
				GameObject.FindGameObjectWithTag("GameManagers").SendMessage("ShowHighscores",new NorronorAPIManager.HighscoreData( 0 , "" ) );
			}break;
		}
		
	}
	
	public void OnOffgameBtnsEnter( CEvent evt ) 
	{
		if(false == inputEnabled ) return;
		MovieClip mc  = evt.currentTarget as MovieClip;
		mc.gotoAndStop("ov");
	}
	
	/// <summary>
	/// While input is locked, only the highscore button is still reset to "up" on leave; every
	/// other button keeps its current frame.
	/// </summary>
	public void OnOffgameBtnsLeave( CEvent evt ) 
	{
		if( false == inputEnabled && ("btHighscore" ==  ( evt.currentTarget as MovieClip ).name ))
		{
			( evt.currentTarget as MovieClip ).gotoAndStop("up");
		}
		if(false == inputEnabled ) return;
		MovieClip mc  = evt.currentTarget as MovieClip;
		mc.gotoAndStop("up");
	}	
	
	/// <summary>
	/// Moves the button and its three named part clips to the same frame label, so all parts show
	/// one state.
	/// </summary>
	public void SetSmallButtonChildrenState( MovieClip mc, string stateLabel ) 
	{
		mc.gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallRightUp").gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallLeftUp").gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallFillUp").gotoAndStop(stateLabel);
	}
	
	/// <summary>
	/// Drives the loading bar over frames 0–100. Streaming fills 0–80 and scene loading fills
	/// 80–100: a stream progress of 0.5 gives frame 40, and an async progress of 0.5 gives 80 + 10
	/// = 90.
	/// </summary>
	private IEnumerator LoadLevel(string name)
	{
		while(!Application.CanStreamedLevelBeLoaded(name))
		{
			float streamPerc = Application.GetStreamProgressForLevel(name);
			mcLoadingBar.gotoAndStop(Mathf.RoundToInt(streamPerc * 80));
			yield return new WaitForEndOfFrame();
		}
		
		// The parent is told before LoadLevelAsync starts.
		transform.parent.SendMessage("OnLoadNewLevel");
        AsyncOperation asyncOp = Application.LoadLevelAsync(name);
		while(false == asyncOp.isDone)
		{
			mcLoadingBar.gotoAndStop(80 + Mathf.RoundToInt(asyncOp.progress * 20));
			yield return new WaitForEndOfFrame();
		}

		// One extra frame lets the new scene's objects start before the managers are notified with
		// the same message.
		yield return new WaitForEndOfFrame();
		GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnLevelStarted_Managers",startLevelMsg);
		// The message is read before the State change, because leaving Loading sets startLevelMsg
		// to null.
		if(true == startLevelMsg.goToStartPage)	State = StartPage;
		else State = IngamePage;
	}
	
	/// <summary>
	/// Shows the loading screen with the help text and no nav bar, then starts the coroutine.
	/// startLevelMsg.levelIndex must be a valid index into LevelNames.
	/// </summary>
	private void OnLoadingEnter( FiniteStateMachine.FSMObject self , float time )
	{	
		InitOffgame("loading");
		localizationUtils.AddTranslationText(mcRollPaperOffgame.getChildByName<TextField>("tfHelp1"), "{help1}");
		localizationUtils.AddTranslationText(mcRollPaperOffgame.getChildByName<TextField>("tfHelp2"), "{help2}");
		localizationUtils.AddTranslationText(mcRollPaperOffgame.getChildByName<TextField>("tfHelp3"), "{help3}");
		HideNavBarButtons(mcOffgame);
		btMenu.visible = false;
		mcLoadingBar = mcRollPaperOffgame.getChildByName<MovieClip>("mcLoading");
		mcLoadingBar.gotoAndStop(1);
		//Load level
		StartCoroutine(LoadLevel(LevelNames[startLevelMsg.levelIndex]));
	}
	
	private void OnLoadingExec( FiniteStateMachine.FSMObject self , float time ){}
	
	/// <summary>
	/// Removes the loading clip and drops the message once the coroutine has moved to the next
	/// page.
	/// </summary>
	private void OnLoadingExit( FiniteStateMachine.FSMObject self , float time ){
    	stage.removeChild(mcOffgame);
		startLevelMsg = null;
	}
	
	private MovieClip mcLoadingBar;
	
	/// <summary>
	/// Shows the loading screen with the bar already full (frame 100) and the buttons hidden;
	/// nothing happens if the overlay stage is not available.
	/// </summary>
	private void InitFade(){
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		if (stage != null){
			InitOffgame("loading");
    	
			btBack = mcRollPaperOffgame.getChildByName<MovieClip>("btBack");
			HideNavBarButtons(mcOffgame);
			if(btMenu != null) btMenu.visible = false;
			if(btBack != null) btBack.visible = false;
	    
			mcLoadingBar = mcRollPaperOffgame.getChildByName<MovieClip>("mcLoading");
			mcLoadingBar.gotoAndStop(100);
		}
	}	
	
	/// <summary>
	/// Plays the black fade from one label and stops it at another, where StopFade also takes the
	/// clip off the stage.
	/// </summary>
	private void PlayFade( string labelToPlay, string labelToStop )
	{
    	mcBlackFade.gotoAndStop(labelToPlay);
    	mcBlackFade.play();
   		mcBlackFade.addFrameScript(labelToStop, this.StopFade);
	}
	
	private void StopFade( CEvent evt ) 
	{
   		MovieClip mc = evt.currentTarget as MovieClip;
		mc.stop();
		stage.removeChild(mc);
	}
	
	
	
	/// <summary>
	/// Builds the start page and a hidden help overlay, both on the stage, and sets up the language
	/// selector according to langSelType. The help overlay is mcOffgame, made by
	/// InitOffgame("help"), and the Help button reveals it.
	/// </summary>
	private void OnStartEnter(FSMObject self, float time) 
	{
		offgameSoundsManager.SendMessage("PlayMusic");
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		mcStartpage = new MovieClip("Flash/bow_master.swf:mcStartpageClass");
		mcStartpage.gotoAndStop("start");
		stage.addChild(mcStartpage);
		
		// Add OnClick Listeners
		btHighscore = mcStartpage.getChildByName<MovieClip>("btHighscore");
		btPlaySP = mcStartpage.getChildByName<MovieClip>("btPlaySP");
        btContinueSP = mcStartpage.getChildByName<MovieClip>("btContinueSP");
		btMoreGames = mcStartpage.getChildByName<MovieClip>("btMoreGames");
		btMoreGames.mouseChildrenEnabled = true;
		localizationUtils.AddTranslationButton(btPlaySP, "{sp_play}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.center, true);
        localizationUtils.AddTranslationButton(btContinueSP, "{sp_continue}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.center, true);
        // Continue is offered only when progress exists. It is hidden again after the closing
        // page, or when the progress index is at the end of the play order.
        btContinueSP.visible = playerData.GetCurrentLevel() >= 1;
        if(PrevState == FinalRewardPage || playerData.GetCurrentLevel() == LevelNames.Length)
        {
            btContinueSP.visible = false;
        }
		mcNorronorLogo = mcStartpage.getChildByName<MovieClip>("mcNorronor");
		if(!mcNorronorLogo.hasEventListener(MouseEvent.CLICK)) mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
        
		SetupOffgameButton(btHighscore);
		localizationUtils.AddTranslationButton(btMoreGames, "{moregames}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.center, true);
		
		// The help layer shares mcOffgame with the other offgame pages, so OnStartExit removes it
		// with the start page.
		InitOffgame("help");
		localizationUtils.AddTranslationText(mcRollPaperOffgame.getChildByName<TextField>("tfHelp1"), "{help1}");
		localizationUtils.AddTranslationText(mcRollPaperOffgame.getChildByName<TextField>("tfHelp2"), "{help2}");
		localizationUtils.AddTranslationText(mcRollPaperOffgame.getChildByName<TextField>("tfHelp3"), "{help3}");
		btBack = mcRollPaperOffgame.getChildByName<MovieClip>("btBack");
		localizationUtils.AddTranslationButton(btBack, "{back}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.left, false);
		
		btNext = mcRollPaperOffgame.getChildByName<MovieClip>("btNext");
		btPrev = mcRollPaperOffgame.getChildByName<MovieClip>("btPrev");
		btNext.gotoAndStop(1);
		btPrev.gotoAndStop(1);
		SetupOffgameButton(btNext);
    	SetupOffgameButton(btPrev);
    	// Paging arrows exist in the help clip but stay hidden on this page.
    	btNext.visible = false;
		btPrev.visible = false;
		
		InitNavBarButtons(mcStartpage);
		
		// Inherit score from other level
		gameManager.Score = playerData.GetTotalScore();
		
		// Lang flag
		
		mcOffgame.visible = false;
		
		mcLanguageSelectorModule = mcStartpage.getChildByName<MovieClip>("mcLanguageSelectorModule");
		mcLangFlags = mcLanguageSelectorModule.getChildByName<MovieClip>("mcLangFlags");
		// The enum's integer value is used directly as the frame number of the selector module.
		mcLanguageSelectorModule.gotoAndStop((int)langSelType);
		mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());
		
		// The flag shows the language one click would switch to: if both the detected and the
		// current language are non-English, that is EN; otherwise it is the detected language's
		// code.
		if(Localizations.Instance.mcLanguage != "en" && Localizations.Instance.currentLanguage != "en")
		{
			mcLangFlags.gotoAndStop("EN");
		}
		else
		{
			mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());
		}
		
		mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
		
		mcLangFlags.addEventListener(MouseEvent.CLICK, OnFlagsClick);
		mcLangFlags.addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
		mcLangFlags.addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);
		
		// True when Localizations maps the detected language to something other than English.
		Boolean mcLanguageSupported = !(Localizations.Instance.CheckValidLanguage(Localizations.Instance.mcLanguage) == "en");
		
		switch(langSelType)
		{
			// it's only EN
			case LangSelectorType.eng :
				// English-only mode forces the language and strips every flag listener, so the
				// flag is inert.
				mcLangFlags.gotoAndStop("en");
				Localizations.Instance.currentLanguage = "en";
				mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
				mcLangFlags.removeAllEventListeners(MouseEvent.CLICK);
				mcLangFlags.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
				mcLangFlags.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);
			break;
			
			// it's EN + language
			case LangSelectorType.mono :
				// Mono mode shows the toggle only when the detected language is non-English and
				// supported.
				mcLanguageSelectorModule.visible = Localizations.Instance.mcLanguage != "en" && mcLanguageSupported;
			break;
			
			// it's an openable menu with all the languages
			case LangSelectorType.menu :
			
				mcFlagMenuAnim = mcLanguageSelectorModule.getChildByName<MovieClip>("mcFlagMenuAnim");
				mcFlagMenuAnim.gotoAndStop(1);
				
				mcFlagMenu = mcFlagMenuAnim.getChildByName<MovieClip>("mcFlagMenu");
				
				// Binds each of the 13 menu entries to its frame and to the language handlers.
				for(int i=0; i<mcLang.Length; i++)
				{
					mcLang[i] = mcFlagMenu.getChildByName<MovieClip>("mcLang" + (i + 1).ToString());
					mcLang[i].gotoAndStop(i+1);
					mcLang[i].addEventListener(MouseEvent.CLICK, OnLangClick);
					mcLang[i].addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
					mcLang[i].addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);
				}
				
				mcFlagMenuAnim.visible = false;
			break;
			
			// it's an openable popup with all the languages
			case LangSelectorType.popup :
				mcFlagPopup = mcLanguageSelectorModule.getChildByName<MovieClip>("mcFlagPopup");
				
				for(int i=0; i<mcLang.Length; i++)
				{
					mcLang[i] = mcFlagPopup.getChildByName<MovieClip>("mcLang" + (i + 1).ToString());
					mcLang[i].gotoAndStop(i+1);
					mcLang[i].addEventListener(MouseEvent.CLICK, OnLangClick);
					mcLang[i].addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
					mcLang[i].addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);
				}
				
				mcFlagPopup.visible = false;
		
				// The popup's close button only hides it; the chosen language stays as it is.
				mcFlagPopup.getChildByName<MovieClip>("mcClosePopup").addEventListener(MouseEvent.CLICK, delegate(CEvent evt){
					mcFlagPopup.visible = false;
				});
			break;
		
		}
	}
	
	private void OnStartExec( FiniteStateMachine.FSMObject self , float time ){}
	/// <summary>
	/// Strips the listeners from the start page's buttons and removes both the start page and the
	/// help clip from the stage.
	/// </summary>
	private void OnStartExit( FiniteStateMachine.FSMObject self , float time ){
		RemoveAllEventFromButton(btPlaySP);
        RemoveAllEventFromButton(btContinueSP);
		RemoveAllEventFromButton(btBack);
		RemoveAllEventFromButton(btMoreGames);
		stage.removeChild(mcStartpage);
		stage.removeChild(mcOffgame);
	}
	
	// Flags
	private void OnLangClick(CEvent evt)
	{
		if(false == inputEnabled ) return;
		MovieClip mc  = evt.currentTarget as MovieClip;
		
		// The clicked clip's slot index; that clip's current frame label, lowercased, is the
		// language code given to Localizations, and uppercased it is the flag frame.
		int index = Array.IndexOf(mcLang, mc);
		
		Localizations.Instance.currentLanguage = this.mcLang[index].currentLabel.ToLower();
		mcLangFlags.gotoAndStop(this.mcLang[index].currentLabel.ToUpper());
		
		if(langSelType == LangSelectorType.menu)
		{
			// Closing the menu plays from "stop" to "end", then parks and hides it.
			mcFlagMenuAnim.gotoAndPlay("stop");
			mcFlagMenuAnim.addFrameScript("end", delegate(CEvent Ncvt) {
				mcFlagMenuAnim.gotoAndStop("end");
				mcFlagMenuAnim.visible = false;
			});
		}
		
		if(langSelType == LangSelectorType.popup)
		{
			mcFlagPopup.visible = false;
		}
		
		Localizations.Instance.changeLanguage(this.mcLang[index].currentLabel.ToLower());
	}
	private void OnLangEnter(CEvent evt){ if(false == inputEnabled ) return;
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.getChildByName<MovieClip>("mcFlagOver").visible = true;
	}
	private void OnLangLeave(CEvent evt){ if(false == inputEnabled ) return;
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.getChildByName<MovieClip>("mcFlagOver").visible = false;
	}
	/// <summary>
	/// Mono mode toggles between English and the detected language and flips the flag to show the
	/// other option. The menu mode opens or closes the animated list, and the popup mode only shows
	/// the popup.
	/// </summary>
	private void OnFlagsClick(CEvent evt){ if(false == inputEnabled ) return;
		
		switch(langSelType)
		{
			case LangSelectorType.mono :
				mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
				
				// swap EN and language
				if(Localizations.Instance.currentLanguage != Localizations.Instance.mcLanguage)
				{
					Localizations.Instance.changeLanguage(Localizations.Instance.mcLanguage);
					mcLangFlags.gotoAndStop("EN");
				}
				else if(Localizations.Instance.currentLanguage != "en")
				{
					Localizations.Instance.changeLanguage("en");
					mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());
				}
			break;
			
			case LangSelectorType.menu :
				
				// A menu resting at "stop" is open, so the click closes it; otherwise it is made
				// visible and plays open until "stop".
				if(mcFlagMenuAnim.currentLabel.Equals("stop"))
				{
					mcFlagMenuAnim.gotoAndPlay("stop");
					mcFlagMenuAnim.addFrameScript("end", delegate(CEvent NEvt) {
						mcFlagMenuAnim.gotoAndStop("end");
					});
				}
				else
				{
					mcFlagMenuAnim.visible = true;
					mcFlagMenuAnim.gotoAndPlay(1);
					mcFlagMenuAnim.addFrameScript("stop", delegate(CEvent NEvt) {
						mcFlagMenuAnim.gotoAndStop("stop");
					});
				}
				
			break;
			
			case LangSelectorType.popup :
				mcFlagPopup.visible = true;
			break;
		}
	}
	
	// Reward Page
	private void OnRewardEnter(FSMObject self, float time) 
	{
		// Shows the level's score breakdown, then stores the accuracy, advances the level and
		// saves before the player can leave the page.
		offgameSoundsManager.SendMessage("PlayMusic");

		InitOffgame("reward");
		InitOffgameHelp();  // Inits and hide help layer
		
		tfLevelLabel = mcRollPaperOffgame.getChildByName<TextField>("tfLevelLabel");
		
		tfCurrentScore = mcRollPaperOffgame.getChildByName<TextField>("tfCurrentScore");
		tfCurrentScoreLabel = mcRollPaperOffgame.getChildByName<TextField>("tfCurrentScoreLabel");
		
		tfTimeSavedLabel = mcRollPaperOffgame.getChildByName<TextField>("tfTimeSavedLabel");
		tfTimeSavedTime = mcRollPaperOffgame.getChildByName<TextField>("tfTimeSavedTime");
		tfTimeSavedScore = mcRollPaperOffgame.getChildByName<TextField>("tfTimeSavedScore");
		
		tfAccuracyLabel = mcRollPaperOffgame.getChildByName<TextField>("tfAccuracyLabel");
		tfAccuracy = mcRollPaperOffgame.getChildByName<TextField>("tfAccuracy");
		tfAccuracyScore = mcRollPaperOffgame.getChildByName<TextField>("tfAccuracyScore");
		
		tfTotalScoreLabel = mcRollPaperOffgame.getChildByName<TextField>("tfTotalScoreLabel");
		tfTotalScore = mcRollPaperOffgame.getChildByName<TextField>("tfTotalScore");
		
		// The key uses the 1-based level number: level index 0 gives "{reward_level1_completed}".
		localizationUtils.AddTranslationText(tfLevelLabel, "{reward_level"+(playerData.GetCurrentLevel()+1).ToString()+"_completed}");
		localizationUtils.AddTranslationText(tfCurrentScoreLabel, "{reward_current_score}");
		localizationUtils.AddTranslationText(tfTimeSavedLabel, "{reward_time_saved}");
		localizationUtils.AddTranslationText(tfAccuracyLabel, "{reward_accuracy}");
		localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_totalscore}");
		
		btContinue = mcRollPaperOffgame.getChildByName<MovieClip>("btContinue");
		localizationUtils.AddTranslationButton(btContinue, "{sp_continue}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.left, true);
		
		int currentGameScore = gameManager.Score;
		float timeSaved = gameManager.GameplayTime;
		// The cast applies before the multiply, so the time is truncated first: 12.7 becomes 12,
		// giving 120 points.
		int timeScore = (int)timeSaved * 10;
		int accuracy = gameManager.Accuracy;
		int accuracyScore = accuracy * 10;
		
		// Example: score 500, time 12.7 and accuracy 85 give 500 + 120 + 850 = 1470.
		int totalScore = currentGameScore + timeScore + accuracyScore;
		
		tfCurrentScore.text	= currentGameScore.ToString();
		tfTimeSavedTime.text = SBS.Core.StringUtils.MillisecondsToTime(timeSaved, false);
		tfTimeSavedScore.text = timeScore.ToString();
		tfAccuracy.text = accuracy.ToString() + "%";
		tfAccuracyScore.text = accuracyScore.ToString();
		tfTotalScore.text = totalScore.ToString();
		
		// The accuracy must be stored under the current index before NextLevel advances it.
		playerData.SetCurrentLevelAccuracy(playerData.GetCurrentLevel(), accuracy);
        // SetTotalScore also raises the best score whenever this total exceeds it.
        playerData.SetTotalScore(totalScore);
		
		lastReward = playerData.NextLevel();
		
		playerData.Save();
		
		// The saved total is carried into the next level as its starting score.
		gameManager.Score = playerData.GetTotalScore();
	}
	
	private void OnRewardExec( FiniteStateMachine.FSMObject self , float time )
	{
		// Space is a keyboard shortcut for the Continue button, with the same two outcomes.
		if( Input.GetKeyDown(KeyCode.Space)) {
			if(lastReward)
			{
				State = FinalRewardPage;
			}
			else
			{	
				gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
			}
		}
	}
	
	/// <summary>
	/// Removes both the reward page and the separate help layer; nulling mcOffgameHelp marks that
	/// it no longer exists.
	/// </summary>
	private void OnRewardExit( FiniteStateMachine.FSMObject self , float time ) 
	{
		mcOffgame.visible = false;
    	stage.removeChild(mcOffgame);
    	stage.removeChild(mcOffgameHelp);
		mcOffgameHelp = null;
	}
	
	// Reward Page
	private void OnNegRewardEnter(FSMObject self, float time) 
	{
		// Shows the failed session's score, then puts the game manager back on the last saved
		// total so a retry starts from there. The unrestored score is sent as a highscore.
		offgameSoundsManager.SendMessage("PlayMusic");
		
		InitOffgame("negreward");
		InitOffgameHelp();  // Inits and hide help layer
		
		tfLevelLabel = mcRollPaperOffgame.getChildByName<TextField>("tfLevelLabel");
		tfTryAgainLabel = mcRollPaperOffgame.getChildByName<TextField>("tfTryAgainLabel");
		
		tfTotalScoreLabel = mcRollPaperOffgame.getChildByName<TextField>("tfTotalScoreLabel");
		tfTotalScore = mcRollPaperOffgame.getChildByName<TextField>("tfTotalScore");
		
		btTryAgain = mcRollPaperOffgame.getChildByName<MovieClip>("btTryAgain");
		localizationUtils.AddTranslationButton(btTryAgain, "{try_again}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.left, true);
		
		localizationUtils.AddTranslationText(tfLevelLabel, "{time_s_up}");
		localizationUtils.AddTranslationText(tfTryAgainLabel, "{dont_give_up}");
		tfTotalScore.text	= gameManager.Score.ToString();
		
		//Salvo lo score corrente e lo sostituisco con quello salvato dall'utente
		int lastScore = gameManager.Score;
		gameManager.Score = playerData.GetTotalScore();
		
		// nascondo le cose inutili
		btTryAgain.visible = false;
		// The retry and menu buttons stay hidden until ShowContinueButtons reveals them.
		btMenu.visible = false;
		
		//invio score to server
		GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore",lastScore );
	}
	private void OnNegRewardExec( FiniteStateMachine.FSMObject self , float time ){ 
		// Space retries the level: IngamePage is entered again without reloading the scene.
		if( Input.GetKeyDown(KeyCode.Space)) {
			State = IngamePage;
		}
	}
	
	private void OnNegRewardExit( FiniteStateMachine.FSMObject self , float time ) 
	{
		mcOffgame.visible = false;
    	stage.removeChild(mcOffgame);
    	stage.removeChild(mcOffgameHelp);
		mcOffgameHelp = null;
	}
	
	private void OnFinalRewardEnter(FSMObject self, float time)
	{
		// Computes a final score that adds an average-accuracy bonus, then resets the stored
		// progress and submits the score.
		offgameSoundsManager.SendMessage("StopMusic");
		offgameSoundsManager.SendMessage("PlayEndGame");
		
		InitOffgame("finalreward");
		InitOffgameHelp();  // Inits and hide help layer
		
		tfLevelLabel = mcRollPaperOffgame.getChildByName<TextField>("tfLevelLabel");

		tfTotalScoreLabel = mcRollPaperOffgame.getChildByName<TextField>("tfTotalScoreLabel");
		tfTotalScore = mcRollPaperOffgame.getChildByName<TextField>("tfTotalScore");
		
		tfAccuracyLabel = mcRollPaperOffgame.getChildByName<TextField>("tfAccuracyLabel");
		tfAccuracy	= mcRollPaperOffgame.getChildByName<TextField>("tfAccuracy");
		tfAccuracyScore	= mcRollPaperOffgame.getChildByName<TextField>("tfAccuracyScore");
        
		localizationUtils.AddTranslationText(tfLevelLabel, "{true_bow_master}");
		localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_totalscore}");
		localizationUtils.AddTranslationText(tfAccuracyLabel, "{reward_average_accuracy}");
		
		// show average accuracy
		int averageAccuracy = 0;
		
		// Sums all LevelsCount stored accuracies, whether or not a level was played in this run.
		for( int i = 0; i < LevelsCount; i++ )
		{
			averageAccuracy += playerData.GetLevelAccuracy( i );
		}
        
		// Integer division truncates: a sum of 1300 over 16 levels gives 81, which adds 810
		// points.
		averageAccuracy /= LevelsCount;
		tfAccuracy.text = averageAccuracy.ToString() + "%";
		tfAccuracyScore.text = (averageAccuracy * 10).ToString();
		
		int finalScore = gameManager.Score + averageAccuracy * 10;
		
		tfTotalScore.text = finalScore.ToString();
		
		btPlayAgain = mcRollPaperOffgame.getChildByName<MovieClip>("btPlayAgain");
		localizationUtils.AddTranslationButton(btPlayAgain, "{play_again}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.left, true);
		
		// Reset
        playerData.Reset();
        playerData.Save();
		
		btPlayAgain.visible = false;
		btMenu.visible = false;
		
		//invio score to server
		GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore",finalScore );
	
	}
	
	private void OnFinalRewardExec( FiniteStateMachine.FSMObject self , float time )
	{
		if( Input.GetKeyDown(KeyCode.Space)) {
			State = StartPage;
		}
	}
	
	private void OnFinalRewardExit( FiniteStateMachine.FSMObject self , float time ) 
	{
		mcOffgame.visible = false;
    	stage.removeChild(mcOffgame);
    	stage.removeChild(mcOffgameHelp);
		mcOffgameHelp = null;
	}
	
	
	// NavBar
	public void InitNavBarButtons(MovieClip mc){
		btSoundOff = mc.getChildByName<MovieClip>("btSoundOff");
        btSoundOn = mc.getChildByName<MovieClip>("btSoundOn");
        
        btHelp = mc.getChildByName<MovieClip>("btHelp");
        // SetupButton attaches the help listeners, so the enabled flag is set to match.
        SetupButton(btHelp); btHelpEnabled = true;
        
        SetupButton(btSoundOff);
        SetupButton(btSoundOn);
   		btSoundOn.visible = SoundsManager.Instance.SoundsActive;
		btSoundOff.visible = !SoundsManager.Instance.SoundsActive;
	}
	public void HideNavBarButtons(MovieClip mc){
		// Acts on the buttons bound by the latest InitNavBarButtons call.
		btSoundOn.visible = btSoundOff.visible = btHelp.visible = false;
	}
	
	/// <summary>
	/// The Yes and No buttons are looked up on frame 1 of the roll paper and the play button on
	/// frame 2. The popup starts hidden.
	/// </summary>
	public void InitIngamePopup(){
		mcPopupIngame = mcIngame.getChildByName<MovieClip>("mcPopupIngame");
		mcRollPaperIngame = mcPopupIngame.getChildByName<MovieClip>("mcRollPaperIngame");
		btYes		= mcRollPaperIngame.getChildByName<MovieClip>("btYes");
		btNo		= mcRollPaperIngame.getChildByName<MovieClip>("btNo");
		
		mcRollPaperIngame.gotoAndStop(1);
		SetupButton(btYes);
		SetupButton(btNo);
		
		mcRollPaperIngame.gotoAndStop(2);
		btPlayPopup		= mcRollPaperIngame.getChildByName<MovieClip>("btPlayPopup");
		SetupButton(btPlayPopup);
				
		mcPopupIngame.visible = false;
	}
	
	/// <summary>
	/// With firstTime the name is pushed, and time is paused unless it is a tutorial. Tutorial
	/// names hide the general popup; only "tutorial" shows the tutorial clip. The intro animation
	/// plays only when the stack was empty on entry; otherwise the popup jumps to its resting
	/// frame.
	/// </summary>
	protected void ShowPopup( string name , bool firstTime ) 
	{
		bool firstPopup = 0 == popups.Count;
		if(firstTime){
			popups.AddLast( name );
			if(false == IsAPopupTutorial(name)) TimeManager.Instance.MasterSource.Pause();
		}
		
		if( IsAPopupTutorial( name ) )
		{
			if( "tutorial" == name ){
				mcPopupIngame.getChildByName<MovieClip>("mcRollPaperIngame").gotoAndStop("help");
				mcPopupIngame.visible = false;
				mcPopupTutorial.visible = true;
			}else{
				mcPopupIngame.getChildByName<MovieClip>("mcRollPaperIngame").gotoAndStop("help");
				mcPopupIngame.visible = false;
				mcPopupTutorial.visible = false;
			}
		}else{
			mcPopupIngame.getChildByName<MovieClip>("mcRollPaperIngame").gotoAndStop(name);
			mcPopupIngame.visible = true;
			mcPopupTutorial.visible = false;
		}
		
		if(firstPopup){
			mcPopupIngame.gotoAndPlay(1);
			mcPopupIngame.addFrameScript("stop", delegate(CEvent evt){ mcPopupIngame.gotoAndStop("stop"); });
		}else{
			mcPopupIngame.gotoAndStop("stop");
		}
		
		Debug.Log("ShowPopup "+name);
		switch(name)
		{
			case "paused" :
            {
				// Only the paused popup shows the resume button; RemovePopup hides it again.
				btPlayPopup.visible = true;

				localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<MovieClip>("mcRollPaperIngame").getChildByName<TextField>("tfPopup"), "{ingame_paused}");
				break;
            }
                
			case "quit" :
            {
				btPlayPopup.visible = false;
				localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<MovieClip>("mcRollPaperIngame").getChildByName<TextField>("tfPopup"), "{ingame_quit}");
				break;
            }
                
			case "help" :
			case "first_tutorial":
            {
				localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<MovieClip>("mcRollPaperIngame").getChildByName<TextField>("tfHelp1"), "{help1}");
				localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<MovieClip>("mcRollPaperIngame").getChildByName<TextField>("tfHelp2"), "{help2}");
				localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<MovieClip>("mcRollPaperIngame").getChildByName<TextField>("tfHelp3"), "{help3}");
				break;
            }
                
			case "tutorial" :
            {
				// OnIngameEnter chooses the tutorial frame from the scene: frame 1 for level_1,
				// frame 2 for level_9 and frame 3 for all others, so the text keys follow that
				// frame.
				if(mcPopupTutorial.currentFrame == 1){
					localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp"), 	"{help1}");
					localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfInstructions"), 	"{help2}");
					localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfInstructions2"), 	"{help3}");
				}else if(mcPopupTutorial.currentFrame == 2){
					localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp"), 	"{hit_yellow_lanterns}");
				}else{
					localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfText"), 	"{click_to_start}");
				}
				break;
            }
		}

		// Help stays disabled while any tutorial popup is up; RemovePopup enables it again.
		if( IsAPopupTutorial(name) ){
			EnableBtnHelp(false);
		}
	}
	
	/// <summary>
	/// A name already on the stack is moved to the top and redrawn without a second pause, so
	/// through this method no name is pushed twice.
	/// </summary>
	public void ShowPopup(string name) 
	{
        LinkedListNode<string> node = popups.Find(name);
        if(node != null) 
        {
			popups.Remove(node);
			popups.AddLast(node);
			ShowPopup(name,false);
		}else{
			ShowPopup(name,true);
		}
	}
	
	/// <summary>
	/// Pops the top popup and returns its name, or null when the stack is empty, which lets callers
	/// loop until null. Example: with [tutorial, paused], removing "paused" resumes time and
	/// redraws "tutorial" without pushing it again.
	/// </summary>
	public string RemovePopup()
	{
		if (0 == popups.Count) return null;
	    string popupName = popups.Last.Value;
		popups.RemoveLast();
		
		mcPopupIngame.visible = false;
		switch (popupName){
			case "paused" : btPlayPopup.visible = false; break;
			case "tutorial": mcPopupTutorial.visible = false;break;
            case "popup_tutorial": mcPopupTutorial.visible = false;break;
		}
		
		if( false == IsAPopupTutorial( popupName ) ) // Resume for every popup except tutorial
		{
			TimeManager.Instance.MasterSource.Resume();
		}
		
		if( IsAPopupTutorial( popupName ) ){
			EnableBtnHelp(true);
		}
		
		if( popups.Count > 0 ) {
			ShowPopup( popups.Last.Value, false );
		}

		return popupName;
	}
	
	/// <summary>
	/// A substring test, so "tutorial", "first_tutorial" and "popup_tutorial" all count as
	/// tutorials.
	/// </summary>
	protected bool IsAPopupTutorial( string name )
	{
		// Se contiene la parole tutorial
		return ( name.IndexOf("tutorial") > -1 );
	}
	
	protected bool IsAQuitPopup( string name )
	{
		// Se contiene la parole quit
		return ( name.IndexOf("quit") > -1 );
	}
	
	/// <summary>
	/// Removes every listener for the three mouse events, whether it came from SetupButton or
	/// SetupOffgameButton.
	/// </summary>
	public void RemoveAllEventFromButton(MovieClip m) 
	{
		m.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
		m.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
		m.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);
	}
	
	/// <summary>
	/// Unlike SetupOffgameButton, this adds listeners without checking for existing ones;
	/// EnableBtnHelp and EnableBtnQuit keep flags so they attach only once.
	/// </summary>
	public void SetupButton(MovieClip mc){
		mc.gotoAndStop("up");
		mc.addEventListener(MouseEvent.MOUSE_DOWN, OnBtnsClick);
		mc.addEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
		mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
	}
	
	public void DisableButton(MovieClip mc){
		mc.removeEventListener(MouseEvent.MOUSE_DOWN, OnBtnsClick);
		mc.removeEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
		mc.removeEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
		// "gh" is the frame shown for a button whose listeners have been removed.
		mc.gotoAndStop("gh");
	}
	
	/// <summary>
	/// Stops the offgame music and plays the positive or negative jingle, then adds the
	/// end-of-level banner. Every flyer is inserted at child index 8 of the in-game clip, kept in
	/// flyiersList for pausing, and taken down by StopTextFlyier at its "end" label.
	/// </summary>
	public void CreateEndFlyier(string txt, int y, bool success)
	{
		offgameSoundsManager.SendMessage("StopMusic");
		soundsManager.SendMessage(success ? "PlayPosJingle" : "PlayNegJingle");
		
		MovieClip mc = new MovieClip("Flash/bow_master.swf:mcSvolazClass");
		localizationUtils.AddTranslationText(mc.getChildByName<MovieClip>("mcSvolazText").getChildByName<TextField>("tfText"), txt);
		mcIngame.addChildAt( mc, 8 );
		mc.x = 350;
		mc.y = y;
		mc.gotoAndPlay(1);
		flyiersList.Add(mc);
		mc.addFrameScript("end", this.StopTextFlyier);
	}
	
	public void CreateTextFlyier(string txt, int y)
	{
		MovieClip mc = new MovieClip("Flash/bow_master.swf:mcSvolazCenterClass");
		// Settaggio text
		localizationUtils.AddTranslationText(mc.getChildByName<MovieClip>("mcSvolazText").getChildByName<TextField>("tfText"), txt);
		
		mcIngame.addChildAt( mc, 8 );
		
		// Settagio posizione
		mc.x = 350;
		mc.y = y;
		
		mc.gotoAndPlay(1);
		flyiersList.Add(mc);
		mc.addFrameScript("end", this.StopTextFlyier);
	}
	
	/// <summary>
	/// The miss-style banner is drawn at a fixed position.
	/// </summary>
	public void CreateFastShotFlyier(string txt, int y)
	{
		MovieClip mc = new MovieClip("Flash/bow_master.swf:mcSvolazMissClass");
		// Settaggio text
		localizationUtils.AddTranslationText(mc.getChildByName<MovieClip>("mcSvolazText").getChildByName<TextField>("tfText"), txt);
		
		mcIngame.addChildAt( mc, 8 );
		
		// Settagio posizione
		mc.x = 290;
		mc.y = 530;
		
		mc.gotoAndPlay(1);
		flyiersList.Add(mc);
		mc.addFrameScript("end", this.StopTextFlyier);
	}
	
	/// <summary>
	/// Uses the same miss-style clip as the fast-shot flyer, at a different fixed position.
	/// </summary>
	public void CreateBadFlyier(string txt, int y)
	{
		MovieClip mc = new MovieClip("Flash/bow_master.swf:mcSvolazMissClass");
		// Settaggio text
		localizationUtils.AddTranslationText(mc.getChildByName<MovieClip>("mcSvolazText").getChildByName<TextField>("tfText"), txt);
		
		mcIngame.addChildAt( mc, 8 );
		
		// Settagio posizione
		mc.x = 270;
		mc.y = 350;
		
		mc.gotoAndPlay(1);
		flyiersList.Add(mc);
		mc.addFrameScript("end", this.StopTextFlyier);
	}
	
	public void CreateHurryFlyier(string txt, int y)
	{
		MovieClip mc = new MovieClip("Flash/bow_master.swf:mcSvolazHurryClass");
		// Settaggio text
		localizationUtils.AddTranslationText(mc.getChildByName<MovieClip>("mcSvolazText").getChildByName<TextField>("tfText"), txt);
		
		mcIngame.addChildAt( mc, 8 );
		
		// Settagio posizione
		mc.x = 340;
		mc.y = y;
		
		mc.gotoAndPlay(1);
		flyiersList.Add(mc);
		mc.addFrameScript("end", this.StopTextFlyier);
	}
	
	/// <summary>
	/// Parks the flyer on its last frame and removes it from the in-game clip; it stays in
	/// flyiersList until OnIngameExit clears the list.
	/// </summary>
	public void StopTextFlyier(CEvent evt) 
	{
   		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop("end");
		mc.visible = false;
		mcIngame.removeChild(mc);
	}

	public void SetIngameInterfaceVisibility( bool visible = true )
	{
		tfScoreLabel.visible = visible;
		tfScore.visible = visible;
		
		tfTimeLabel.visible = visible;
		tfTime.visible = visible;
	}
	
	/// <summary>
	/// Freezes every tracked flyer, including ones already taken down.
	/// </summary>
	private void PauseFlyiers()
	{
		if(flyiersList.Count > 0) 
			foreach(MovieClip mc in flyiersList)	mc.stop();
	}
	
    private void UnpauseFlyiers()
	{
		if(flyiersList.Count > 0) 
			foreach(MovieClip mc in flyiersList)	mc.play();
	}
	
	protected bool btHelpEnabled = true;
	
	/// <summary>
	/// Acts only on a real change, so SetupButton never attaches a second set of handlers to the
	/// help button.
	/// </summary>
	private void EnableBtnHelp( bool _enable )
	{
		if( btHelpEnabled != _enable ) {
			if( _enable ) {
				SetupButton( btHelp );
			}else{
				DisableButton( btHelp );
			}
			btHelpEnabled = _enable;
		}
	}
	
	protected bool btQuitEnabled = true;
	private void EnableBtnQuit( bool _enable )
	{
		if( btQuitEnabled != _enable ) {
			if( _enable ) {
				SetupButton( btQuit );
			}else{
				DisableButton( btQuit );
			}
			btQuitEnabled = _enable;
		}
	}
	
	/// <summary>
	/// Builds the in-game page for the loaded scene, including the HUD, the popups, the pause, play
	/// and quit controls and the tutorial frame. It starts a new game-manager session and then
	/// opens the tutorial popup with the HUD hidden. The tutorial does not pause time.
	/// </summary>
	private void OnIngameEnter(FSMObject self, float time) 
	{
		// The sounds manager is looked up again on each entry, from the object tagged MainCamera.
		soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BM3_SoundsManager>();
		offgameSoundsManager.SendMessage("PlayMusic");
		
		mcIngame = new MovieClip("Flash/bow_master.swf:mcIngameClass");
		
		InitNavBarButtons(mcIngame);

		// INPUTS
		inputs = LevelRoot.Instance.GetComponent<BM3_Inputs>();
		
		// INGAME 
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		// A new list per session drops references to flyers from the previous session.
		flyiersList = new List<MovieClip>();
		
		mcNorronorLogo = mcIngame.getChildByName<MovieClip>("mcNorronorLogo");
		if(!mcNorronorLogo.hasEventListener(MouseEvent.CLICK)) mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
		
		mcPopupTutorial = mcIngame.getChildByName<MovieClip>("mcPopupTutorial");
		mcPopupTutorial.visible = false;
		
		switch( Application.loadedLevelName )
		{
			case "level_1": mcPopupTutorial.gotoAndStop(1); btPlayTutorial = mcPopupTutorial.getChildByName<MovieClip>("btPlayTutorial"); 
							SetupButton(btPlayTutorial); break;
			
			case "level_9": mcPopupTutorial.gotoAndStop(2); btPlayTutorial = mcPopupTutorial.getChildByName<MovieClip>("btPlayTutorial"); 
							SetupButton(btPlayTutorial);break;
			
			default: mcPopupTutorial.gotoAndStop(3); break;
		}
		
		tfTimeLabel = mcIngame.getChildByName<MovieClip>("mcTime").getChildByName<TextField>("tfTimeLabel");
		localizationUtils.AddTranslationText(tfTimeLabel, "{hud_time}");	
		
		tfTime = mcIngame.getChildByName<MovieClip>("mcTime").getChildByName<TextField>("tfTime");
		tfTime.text = SBS.Core.StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);
		
		tfScoreLabel = mcIngame.getChildByName<MovieClip>("mcScore").getChildByName<TextField>("tfScoreLabel");
		localizationUtils.AddTranslationText(tfScoreLabel, "{hud_score}");
		
		tfScore = mcIngame.getChildByName<MovieClip>("mcScore").getChildByName<TextField>("tfScore");
		tfScore.text = gameManager.Score.ToString();
		
		tfLevelLabel = mcIngame.getChildByName<MovieClip>("mcLevel").getChildByName<TextField>("tfLevelLabel");
		tfLevel = mcIngame.getChildByName<MovieClip>("mcLevel").getChildByName<TextField>("tfLevel");
		localizationUtils.AddTranslationText(tfLevelLabel, "{hud_level}");	
		tfLevel.text = (playerData.GetCurrentLevel() + 1).ToString();
		
		stage.addChild(mcIngame);
     
   		InitIngamePopup();
   		
   		btPlay = mcIngame.getChildByName<MovieClip>("btPlay");
		btPause = mcIngame.getChildByName<MovieClip>("btPause");
		btQuit = mcIngame.getChildByName<MovieClip>("btQuit");
		SetupButton(btPlay);
		SetupButton(btPause);
		SetupButton(btQuit); btQuitEnabled = true;
   		btPlay.visible = false;
   		
		redTime = false;
		// Resets the timer colour that OnIngameExec may have turned red in an earlier session.
		tfTime.textFormat.color = UnityEngine.Color.white;
		gameManager.SendMessage("NewSession");
		
		// ShowPopup is given a tutorial name, so it also disables the help button until the popup
		// is removed.
		ShowPopup("tutorial");
		HideShowIngame(false);
	}

	private void HideShowIngame( bool _visible )
	{
		mcIngame.getChildByName<MovieClip>("mcTime").visible = _visible;
		mcIngame.getChildByName<MovieClip>("mcScore").visible = _visible;
		mcIngame.getChildByName<MovieClip>("mcLevel").visible =  _visible;
	}
	
	/// <summary>
	/// Pops every popup, resuming time for each non-tutorial one, while remembering the last
	/// tutorial name seen. That tutorial is pushed again afterwards, so it ends up as the only
	/// popup.
	/// </summary>
	private void RemoveAllPopupsExceptTutorial()
	{
		string tutorial = null;
		string popup = null;
		popup = RemovePopup();
		while( null != popup) {
			if( IsAPopupTutorial( popup ) ) {
				tutorial = popup;
			}
			popup = RemovePopup();
		}
		
		if(null != tutorial) ShowPopup(tutorial);
		
	}
	
	
	private void OnIngameExec(FSMObject self, float time) 
	{
		// P toggles: while paused it clears everything except the tutorial, otherwise it shows the
		// paused popup.
		if( Input.GetKeyDown(KeyCode.P) )	{
			if( TimeManager.Instance.MasterSource.IsPaused ) {
				RemoveAllPopupsExceptTutorial();
			}else{
				ShowPopup("paused");
			}
		}

		// Below 16 on the gameplay timer, the time text turns red once per session.
		if( gameManager.GameplayTime < 16f && false == redTime )
		{
			redTime = true;
			tfTime.textFormat.color = UnityEngine.Color.red;
		}
		
		tfTime.text = SBS.Core.StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);
		
	}
	
	/// <summary>
	/// Takes the tracked flyers and the in-game page off the stage, empties the flyer list and
	/// broadcasts OnReset under the level root.
	/// </summary>
	private void OnIngameExit( FSMObject self, float time ) 
	{
		if(flyiersList.Count > 0) 
		foreach(MovieClip mc in flyiersList){
			mc.visible = false;
			stage.removeChild(mc);
		}
		
		flyiersList.Clear();
		
		stage.removeChild(mcIngame);
		
		LevelRoot.Instance.BroadcastMessage("OnReset");
	}
	
	/// <summary>
	/// Handles clicks for buttons wired by SetupButton: it records the click time, plays the click
	/// sound and dispatches on the clip's name.
	/// </summary>
	private void OnBtnsClick(CEvent evt)
	{
		if(false == inputEnabled ) return;
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop("dn");
		offgameSoundsManager.SendMessage("PlayClick");
		
		lastClickPressTime = TimeManager.Instance.MasterSource.TotalTime;
		
		switch(mc.name)
		{
			case "btSoundOff" :
            {
				btSoundOff.visible = false;
				btSoundOn.visible = true;
				// Sound and music are switched together; the icon that was clicked is hidden and
				// the other one shown.
				SoundsManager.Instance.SoundsActive = true;
				SoundsManager.Instance.MusicActive = true;
                
				break;
            }
                
			case "btSoundOn" :
            {
				btSoundOff.visible = true;
				btSoundOn.visible = false;
				SoundsManager.Instance.SoundsActive = false;
				SoundsManager.Instance.MusicActive = false;
				break;
            }
                
			case "btHelp" : 
			{
				// On the start page Help shows the help layer and rebinds the nav bar to it. In
				// game it pushes the help popup, and on reward pages it shows the separate help
				// layer.
				if(State == StartPage)
				{
					mcOffgame.visible = true;
					InitNavBarButtons(mcOffgame);
					EnableBtnHelp(false);
				}
				else if(State == IngamePage)
				{
					ShowPopup("help");
				}
				else
				{
					ShowOffgameHelp();
				}
				break;
			}
                
			case "btYes" :
            {
                // Empties the whole stack, resuming time for each non-tutorial popup, before
                // returning to the start page.
                while(RemovePopup() != null){}
                State = StartPage;
                break;
            } 
			
			case "btNo" : 
			{
				RemovePopup();
				break;
			}
			
			case "btPlayPopup" :
			case "btPlayTutorial" :
            {
				// Whichever popup was on top is removed; only when it was a tutorial is the level
				// told that play was pressed.
				if( IsAPopupTutorial( RemovePopup() ) )
				{
					LevelRoot.Instance.BroadcastMessage("OnInterfacePlayPressed");
				}
				break;
            }
                
			case "btPlay" : 
			{
				// The play icon has the same effect as pressing P while paused.
				RemoveAllPopupsExceptTutorial();
				break;
			}
			
			case "btPause" : ShowPopup("paused"); break;
			case "btQuit" : ShowPopup("quit"); break;
		}
	}
	
	private void OnBtnsEnter(CEvent evt)
	{
		if(false == inputEnabled ) return;
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop("ov");
	}	
	
	private void OnBtnsLeave(CEvent evt){
		if(false == inputEnabled ) return;
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop("up");
	}	
	
	
	
	// OFFGAME HELP
	void InitOffgameHelp(){
    	// Builds a second offgame clip as a hidden help layer on the stage. It has working sound
    	// and menu buttons and no help button, and the reward pages' exits remove it.
    	mcOffgameHelp = new MovieClip("Flash/bow_master.swf:mcOffgameClass");
    	mcPopupOffgameHelp = mcOffgameHelp.getChildByName<MovieClip>("mcPopupOffgame");
    	mcPopupOffgameHelp.gotoAndStop("stop");
    	mcPopupOffgameHelp.getChildByName<MovieClip>("mcPopupOffgameText").gotoAndStop("help");
    	
    	btHelpSoundOff = mcOffgameHelp.getChildByName<MovieClip>("btSoundOff");
    	btHelpSoundOn = mcOffgameHelp.getChildByName<MovieClip>("btSoundOn");
    	btHelpMenu = mcOffgameHelp.getChildByName<MovieClip>("btMenu");
    	btHelpHelp = mcOffgameHelp.getChildByName<MovieClip>("btHelp");
   		
    	SetupOffgameButton(btHelpMenu);
    	SetupButton(btHelpSoundOff);
    	SetupButton(btHelpSoundOn);
    	btHelpSoundOn.visible = SoundsManager.Instance.SoundsActive;
    	btHelpSoundOff.visible = !SoundsManager.Instance.SoundsActive;
    	
		localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<MovieClip>("mcPopupOffgameText").getChildByName<TextField>("tfHelp1"), "{help1}");
		localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<MovieClip>("mcPopupOffgameText").getChildByName<TextField>("tfHelp2"), "{help2}");
		localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<MovieClip>("mcPopupOffgameText").getChildByName<TextField>("tfHelp3"), "{help3}");
    	
    	btHelpBack = mcPopupOffgameHelp.getChildByName<MovieClip>("mcPopupOffgameText").getChildByName<MovieClip>("btBack");
    	localizationUtils.AddTranslationButton(btHelpBack, "{back}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.center, false);
    	
    	mcPopupOffgameHelp.getChildByName<MovieClip>("mcPopupOffgameText").getChildByName<MovieClip>("btNext").visible = false;
    	mcPopupOffgameHelp.getChildByName<MovieClip>("mcPopupOffgameText").getChildByName<MovieClip>("btPrev").visible = false;
    	btHelpHelp.visible = false;
    	
    	stage.addChild(mcOffgameHelp);
    	mcOffgameHelp.visible = false;
	}
	
	void ShowOffgameHelp(){
		mcOffgameHelp.visible = true;
	}
	
	void HideOffgameHelp(){
		mcOffgameHelp.visible = false;
	}
	
	/// <summary>
	/// Reveals the buttons that the reward pages hide on entry; on the start page nothing changes.
	/// </summary>
	public void ShowContinueButtons()
	{
		if(State == StartPage) return;
		btMenu.visible = true;
		
		if(State == FinalRewardPage)
		{
			btPlayAgain.visible = true;
		}
		else if(State == NegRewardPage)
		{
			btTryAgain.visible = true;
		}
	}
	
	/// <summary>
	/// Blocks every interface input handler until UnlockInput is called.
	/// </summary>
	public void LockInput(){
		inputEnabled = false;
	}
	public void UnlockInput(){
		inputEnabled = true;
	}
	
	
	
	/// <summary>
	/// Carries the level index to load and whether loading ends on the start page or in game.
	/// </summary>
	public class StartLevelMessage
    {
        public int levelIndex;
        public bool goToStartPage = true;

        public StartLevelMessage( int _levelIndex , bool _goToStartPage ) 
        {
            levelIndex = _levelIndex;
            goToStartPage = _goToStartPage;
        }
    }

    /// <summary>
    /// Progress saved under PlayerPrefs keys: level index "cl", total score "ts", best score "bs"
    /// and one accuracy per level "ac0" to "ac15". The constructor loads immediately, so a new
    /// instance reflects the last Save.
    /// </summary>
    public class PlayerPersistentData 
	{
		public PlayerPersistentData()
		{
            Load();
		}
		
		public int GetTotalScore()
		{
			return totalScore;
		}
		
		/// <summary>
		/// Also raises the best score, which Reset never lowers.
		/// </summary>
		public void SetTotalScore( int newTotalScore )
		{
			totalScore = newTotalScore;
			
			if( bestScore < totalScore )
			{
				bestScore = totalScore;
			}
		}
		
		/// <summary>
		/// levelId must lie in 0..LevelsCount-1 or the array access throws.
		/// </summary>
		public void SetCurrentLevelAccuracy( int levelId, int acc )
		{
			accuracy[levelId] = acc;
		}
		
		public int GetCurrentLevel()
		{
			return currentLevel;
		}
		
		public int GetLevelAccuracy( int levelId ) 
		{
			return accuracy[levelId];
		}
		
		
		/// <summary>
		/// Increments first, then compares: at index 15 the call moves to 16 and returns true, so
		/// afterwards the index points past the last level.
		/// </summary>
		public bool NextLevel()
		{
			if( LevelsCount == ++currentLevel ) 
			{
				return true;
			} 
			return false;
		}


		/// <summary>
		/// Clears the progress in memory only; nothing changes in PlayerPrefs until Save.
		/// </summary>
		public void Reset()
		{
            currentLevel = 0;
            totalScore = 0;
			for( int i = 0; i < LevelsCount; i++ ) 
			{
				accuracy[i] = 0;
			}
		}
		
		/// <summary>
		/// The current field values serve as defaults, so on first construction missing keys read
		/// as zero.
		/// </summary>
		public void Load()
		{
			currentLevel = PlayerPrefs.GetInt("cl", currentLevel);
			totalScore = PlayerPrefs.GetInt("ts", totalScore);
            bestScore = PlayerPrefs.GetInt("bs", bestScore);
			
			for( int i = 0; i < LevelsCount; i++ )
			{
				accuracy[i] = PlayerPrefs.GetInt("ac"+i, accuracy[i]);
			}
		}
		
		public void Save()
		{
			PlayerPrefs.SetInt("cl", currentLevel);
			PlayerPrefs.SetInt("ts", totalScore);
            PlayerPrefs.SetInt("bs", bestScore);
			
			for( int i = 0; i < LevelsCount; i++ )
			{
				PlayerPrefs.SetInt("ac"+i, accuracy[i]);
			}
			
			// Flushes the preference values written above.
			PlayerPrefs.Save();
		}

		private int currentLevel;
		private int totalScore;
		private int bestScore;
		
		private int[] accuracy = new int[LevelsCount];
    }

	/// <summary>
	/// The integer values double as frame numbers of the language selector module.
	/// </summary>
	public enum LangSelectorType { eng = 0, mono = 1, menu = 2, popup = 3 }
}
