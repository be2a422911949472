/*
 * A loading screen with a progress bar, a random character card, a random tip and role icons. Each
 * show and each ShowCharacter call redraws the content through RandomizeContents. The last
 * character drawn is kept in charDef, so PlayVoice can play its loading line and PanelDidHide can
 * stop it. Hiding also unloads the character sprite to free the resource.
 */
using UnityEngine;

public class LoadingPanel : PanelController 
{
	[SerializeField]
	private UIProgressBar loadingSlider;
	
	public UILabel loadingLabel;
	
	/// <summary>
	/// Passes straight through to the progress bar's value.
	/// </summary>
	public float progress 
	{
		set { loadingSlider.value = value; }
		get { return loadingSlider.value; }

	}
	
	[SerializeField]
	private UI2DSprite characterImage;
	
	[SerializeField]
	private UILabel characterName;
	
	[SerializeField]
	private UILabel characterText;

	[SerializeField]
	private UILabel characterCategroy;

	[SerializeField]
	private UILabel randomTipLabel;

	public UISprite meleeIcon, rangeIcon, tankIcon, magicIcon, magicFlyingIcon, healerIcon;

	[SerializeField]
	private UIPanel characterPanel;
	
	[SerializeField]
	private TweenAlpha characterPanelTween;
	
	[SerializeField]
	private UIPanel logoPanel;
	
	[SerializeField]
	private TweenAlpha logoPanelTween;

	private CharacterDefinition charDef;

	/// <summary>
	/// Starts with the logo fully visible and the character card transparent, ready for
	/// ShowCharacter's tweens.
	/// </summary>
	void Start () 
	{
		MasterAudio.PlaySoundAndForget("se_010");
		logoPanel.alpha = 1f;
		characterPanel.alpha = 0f;

	}
	
	protected override void PanelWillShow()
	{
		
		RandomizeContents();
	}
	
	protected override void PanelDidShow()
	{
		base.PanelDidShow();
		
		MasterAudio.PlaySoundAndForget("se_010");
	}
	
	protected override void PanelDidHide()
	{
		if(characterImage.sprite2D != null)
		{
			// Unloads the sprite asset and clears the reference so the image no longer points at
			// it.
			Resources.UnloadAsset(characterImage.sprite2D);
			
			characterImage.sprite2D = null;
		}

		if (charDef != null) {
			charDef.StopVoice();
		}
	}


	/// <summary>
	/// Draws fresh content, then plays both alpha tweens forward from the logo-visible start state.
	/// </summary>
	public void ShowCharacter()
	{
		RandomizeContents();

		characterPanelTween.PlayForward();
		logoPanelTween.PlayForward();
	
	}

	public void RandomizeContents()
	{
	
		CharacterDefinition character = new CharacterDefinition ();
		bool canDisplay = false;

		// Keeps drawing characters until one allows display on the loading screen, so the database
		// must hold at least one such character.
		while (!canDisplay) 
		{

			character = CharacterDatabase.instance.characters [Random.Range(0, CharacterDatabase.instance.characters.Count)];
			charDef = character;
			canDisplay = character.canDisplayOnLoadingScreen;
		}

		characterImage.sprite2D = character.LoadMainSprite();
		characterName.text = character.name;
		characterText.text = Language.Get(character.idString, "KinomusuLoadText");
		characterCategroy.text = Language.Get (character.idString, "KinomusuCategory");


		int tipsRange = 39;


		// Random.Range on integers excludes the upper bound, so this picks 1 to 39. The "000"
		// format pads the number, for example 7 becomes "tip007".
		randomTipLabel.text = Language.Get ("tip"+Random.Range(1, tipsRange+1).ToString("000"), "Tips");


		// All six role icons are cleared first, so at most one stays visible. A type with no case
		// leaves none shown.
		meleeIcon.gameObject.SetActive (false);
		rangeIcon.gameObject.SetActive (false);
		tankIcon.gameObject.SetActive (false);
		magicIcon.gameObject.SetActive (false);
		magicFlyingIcon.gameObject.SetActive (false);
		healerIcon.gameObject.SetActive (false);

		switch (character.type) {

		case CharacterType.Melee_Kinsetsu:
			meleeIcon.gameObject.SetActive (true);
			break;
		case CharacterType.Range_Yumi:
			rangeIcon.gameObject.SetActive (true);
			break;
		case CharacterType.Tank_Tate:
			tankIcon.gameObject.SetActive (true);
			break;
		case CharacterType.Magic_Mahou:
			magicIcon.gameObject.SetActive (true);
			break;

		case CharacterType.AirMagic_KuchuMahou:
			magicFlyingIcon.gameObject.SetActive (true);
			break;
		case CharacterType.Healer_Kaifuku:
			healerIcon.gameObject.SetActive (true);
			break;

		
		}
	
	}

	public void PlayVoice()
	{
		if (charDef != null) {
			charDef.PlayVoice(HeroVoiceType.Loading);
		}
	}

	
}
