/*
 * Plays the reveal of one drawn hero. Show and Hide flip the panel alpha and pair a
 * TouchBlockerPanel block with its unblock, returning early if the panel is already in that state.
 * GotHero loads the hero's sprite, rarity markers, sound and line, then fires an animator trigger.
 * Update forwards mouse presses as animator triggers while in the wait states, and starts the
 * stars and voice in WaitTouchTwo. Once the animator reaches Dismiss, it schedules PopSelf after
 * 1.1 s. GachaPanel reads popping and alpha to refuse new draws in the meantime.
 */
using System;
using UnityEngine;
using SimpleJSON;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class GachaResultPanel : AnimatedPanel
{
#region Public Properties
	public bool battleStart;
	public bool popping;
#endregion

	[SerializeField]
	private SpriteRenderer characterSprite;
	[SerializeField]
	private Animator gachaAnimator;
	[SerializeField]
	private Animator starAnimator;
    [SerializeField]
    private UISprite newSprite;
	[SerializeField]
	private UISprite[] raritySprites;
    [SerializeField]
    private UISprite[] kinokoSprites;
    [SerializeField]
    private UILabel serifuLabel;
    [SerializeField]
    private TypewriterEffect typeEffect;
	[SerializeField]
	private AnimationSoundPlayer animSoundPlayer;


	CharacterDefinition currentHeroDef;

    [SerializeField]
    private GameObject[] premiumObjects;

    [SerializeField]
    private GameObject[] normalObjects;
	
	[SerializeField]
	private UISprite GlowBack;

	[SerializeField]
	private GameObject TouchLog;
	
	[SerializeField]
	private UIWidget TouchGlowLog;
	
	/// <summary>
	/// True while layer 0 of the gacha animator is in the Dismiss state.
	/// </summary>
	public bool waitingForDismiss
	{
		get {
			int stateHash = gachaAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
			return (stateHash == dismiss);
		}
	}

	public bool canDismiss;
	
	int waitTouchOne;
	int waitTouchTwo;
	int touchDown;
	int dismiss;

    public bool premium;

    private bool playVoice;

    private bool showStars;

    private int rankIndex;

	void Start ()
	{
		// Full-path hashes, compared against the layer 0 nameHash in Update.
		waitTouchOne = Animator.StringToHash("Base Layer.WaitTouchOne");
		waitTouchTwo = Animator.StringToHash("Base Layer.WaitTouchTwo");
		touchDown = Animator.StringToHash("Base Layer.TouchDown");
		dismiss = Animator.StringToHash("Base Layer.Dismiss");

		// Starts hidden so that the first Show passes its alpha check.
		alpha = 0;
	}
	
	public override void Show ()
	{
		// The early return keeps each Block matched by exactly one Unblock in Hide.
		if (panel.alpha == 1)
		{
			return;
		}
		Debug.Log ("Gacha Block");
		TouchBlockerPanel.Block();

		PanelWillShow();
		panel.alpha = 1;
	}
	
	public override void Hide ()
	{
		if (panel.alpha == 0)
		{
			Debug.Log ("Panel Alpha is already 0!");
			return;
		}
		Debug.Log ("Gacha Unblock");
		PanelWillHide ();
		TouchBlockerPanel.Unblock ();
		panel.alpha = 0;
	}

	protected override void PanelWillShow ()
	{
		canDismiss = false;
		// Clears the previous hero's tint. Update then copies the panel alpha into the sprite
		// every frame, and GotHero sets the sprite white.
		characterSprite.color = Color.clear;

        // The caller must set premium before showing, because it chooses which set of decorations
        // is active.
        for (int i = 0; i < premiumObjects.Length; i++)
        {
            premiumObjects[i].gameObject.SetActive(premium);
        }

        for (int i = 0; i < normalObjects.Length; i++)
        {
            normalObjects[i].gameObject.SetActive(!premium);
        }
	}
	
	void Update ()
	{
		Color color = characterSprite.color;
		if (color.a != panel.alpha)
		{
			color.a = panel.alpha;
			characterSprite.color = color;
		}


        if (gachaAnimator != null)
        {
            int stateHash = gachaAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
            if (stateHash == waitTouchOne || stateHash == waitTouchTwo || stateHash == touchDown)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    gachaAnimator.SetTrigger("touchDown");
                }
                if (Input.GetMouseButtonUp(0))
                {
                    gachaAnimator.SetTrigger("touchUp");
                }
				// This runs every frame while in WaitTouchTwo, and playVoice limits the voice to
				// once per GotHero.
				if(stateHash == waitTouchTwo)
				{
	                starAnimator.SetTrigger("start");
	                starAnimator.SetInteger("rarity", rankIndex);
	                canDismiss = true;
	
	                if (playVoice)
	                {
	                    playVoice = false;
	                    currentHeroDef.PlayVoice(1);
	                }
				}
            }
            else if (stateHash == dismiss && canDismiss)
            {
                // canDismiss is cleared at once so that PopSelf is scheduled only once. popping
                // stays true until PopSelf runs.
                gachaAnimator.ResetTrigger("touchDown");
                canDismiss = false;
                this.Invoke("PopSelf", 1.1f);
                popping = true;
            }
        }
	}
	
	public void PopSelf()
	{
        popping = false;
		
		if (GuiController.instance != null)
		{
			GuiController.instance.PopPanel();
		}
		else
		{
			Hide();
		}
	}

    public void GotHero(HeroInstance hero, bool premium = false)
    {
        if (hero == null)
        {
            Debug.LogError("Can't show a null hero.");
            return;
        }
		
		//ガチャ演出におけるデータ読み込み

        if (hero.definition == null)
        {
            Debug.Log("hero has no valid definition");
            return;
        }

        showStars = true;

        characterSprite.color = Color.white;
        characterSprite.sprite = hero.definition.LoadMainSprite();
		
		string se = "se_007";

		Debug.Log ("Rank: "+ hero.definition.rankId );
		//ガチャランク表示
        rankIndex = 0;
        // Ranks map to indexes: R is 1, SR is 2, SSR is 3, and any other id is 0, which also picks
        // index 0 in both sprite arrays. SR and SSR share a sound.
        if (hero.definition.rankId.Equals("R"))
        {
            rankIndex = 1;
			se = "se_008";
        }
        else if (hero.definition.rankId.Equals("SR"))
        {
            rankIndex = 2;
			se = "se_009";
        }
		else if (hero.definition.rankId.Equals("SSR"))
		{
			rankIndex = 3;
			se = "se_009";
		}
		
		if(animSoundPlayer != null)
		{
			animSoundPlayer.soundName = se;
		}

		Debug.Log("Rank Index = "+rankIndex);
        // cycle through rarity sprites
		for(int i=0; i<4; i++)
		{
			// Both sprite arrays need at least four entries, one per rank index.
			raritySprites[i].gameObject.SetActive(false);
			kinokoSprites[i].gameObject.SetActive(false);
		}
		raritySprites[rankIndex].gameObject.SetActive(true);
		kinokoSprites[rankIndex].gameObject.SetActive(true);

		//ガチャ演出、カード表示
        starAnimator.SetTrigger ("reset");
        serifuLabel.text = Language.Get(hero.definition.idString, "KinomusuIntroduction");
        

        
        gachaAnimator.ResetTrigger("touchDown");
        gachaAnimator.ResetTrigger("touchUp");
		// battleStart selects a separate animator trigger. The normal path also resets the touch
		// log scale and its glow.
		if(battleStart)
		{
			gachaAnimator.SetTrigger("battleStart");
			GlowBack.gameObject.SetActive(true);
			
		}
		else 
		{
			
			gachaAnimator.SetTrigger("start");
			TouchLog.gameObject.transform.localScale = new Vector3(1,1,1);
			TouchGlowLog.alpha = 0.0f;
		}
		playVoice = true;
		currentHeroDef = hero.definition;
    }
	
	public void Dismiss()
	{
        // premium is cleared even when dismissal is not yet allowed.
        premium = false;
		if (canDismiss)
		{
			if (GuiController.instance != null)
			{
				GuiController.instance.PopPanel();
			}
			else
			{
				Hide();
			}
		}
	}
}
