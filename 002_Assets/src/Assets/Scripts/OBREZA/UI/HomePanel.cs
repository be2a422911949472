/*
 * Runs the home screen: badges, new-marks, first-visit tutorials and a small pool of tappable
 * notifications. Server events for achievements and mail are subscribed from Awake to OnDestroy
 * and only raise counters on Game.instance. Update reads those counters, plus the chat counter and
 * tutorial flags, every frame to show or hide badges. Notifications come from GameMessage events
 * on the message bus while the panel is enabled, and from Game.instance flags when the panel
 * shows. They fill the serialized Notification slots and are all cleared when the panel hides.
 * FirstShow starts at most one tutorial coroutine, and each coroutine sets its flag only when it
 * finishes.
 */
using System.Collections;
using Apex.Services;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;
using Notification = OBREZA.UI.Main.Home.Notification;

namespace OBREZA.UI.Main.Home {
    public class HomePanel : AnimatedPanel, IHandleMessage<GameMessage> {
        [SerializeField]
        private UITexture backgroundTexture;
        
        [SerializeField]
        private GameObject missionNotice;

        [SerializeField]
        private UILabel missionNoticeLabel;

        [SerializeField]
        private GameObject mailNotice;

        [SerializeField]
        private UILabel mailNoticeLabel;

        [SerializeField]
        private GameObject chatNotice;

        [SerializeField]
        private UILabel chatNoticeLabel;

        [SerializeField]
        private UISprite shopNewMark;

        [SerializeField]
        private UISprite mailNewMark;

        [SerializeField]
        private UISprite itemNewMark;

        [SerializeField]
        private UISprite zukanNewMark;

        [SerializeField]
        private UISprite optionsNewMark;

        [SerializeField]
        private UISprite missionNewMark;

        [SerializeField]
        private UISprite rankingNewMark;

        [SerializeField]
        private UISprite villageNewMark;

        [SerializeField]
        private UIButton battleButton;
        
        [SerializeField]
        private UIButton villageButton;

        /// <summary>
        /// Fixed pool of notification slots. A slot whose type is None is free.
        /// </summary>
        [SerializeField]
        private Notification[] notifications;

        #region Properties

        public override string placeName {
            get {
                return Language.Get("Home", "PageName");
            }
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// These subscriptions last until OnDestroy, so counts keep rising while the panel is
        /// disabled.
        /// </summary>
        private void Awake() {
			GameClient.SubscribeEvent(EarnArchivementNoticeResponse, "EARN_ARCHIVEMENTS");
			GameClient.SubscribeEvent(NewMailNoticeResponse, "NEW_MAIL_RECEIVED");
        }

        /// <summary>
        /// The background starts hidden, and the new-marks are set once before the first Update.
        /// </summary>
        private void Start() {
            HideBackground();
            UpdateTutorialNewMarks();
        }

        #endregion

        #region API

        [ContextMenu("Show")]
        public void DoShow() {
            this.Show();
        }

        #endregion

        /// <summary>
        /// Starts the first tutorial only when its flag is unset. The second tutorial runs only
        /// after questResultTutorial is set and the first one has finished.
        /// </summary>
        public void FirstShow() {
            // honkyo tutorial
            if (Game.instance.GetFlag("HomeTutorial") == null) {
                StartCoroutine(HomeTutorial());
            }
            else if (Game.instance.GetFlag("questResultTutorial") != null &&
                     Game.instance.GetFlag("HomeKinomusuTutorial") == null) {
                StartCoroutine(HomeKinomusuTutorial());
            }
        }

        void UpdateTutorialNewMarks() {
            // While any of the four introductory tutorials is unfinished, every new-mark stays
            // hidden. After that, each mark shows until its own tutorial flag is set. This runs
            // every frame from Update, so setting a flag takes effect on the next frame.
            if (Game.instance.GetFlag("HomeTutorial") == null ||
                Game.instance.GetFlag("OfflineBattleTutorial") == null ||
                Game.instance.GetFlag("CampaignTutorial") == null ||
                Game.instance.GetFlag("questResultTutorial") == null) {
                mailNewMark.gameObject.SetActive(false); // Mail
                itemNewMark.gameObject.SetActive(false); //Item
                zukanNewMark.gameObject.SetActive(false); //Zukan
                optionsNewMark.gameObject.SetActive(false); //Options
                missionNewMark.gameObject.SetActive(false); //mission
                rankingNewMark.gameObject.SetActive(false); //Ranking
                villageNewMark.gameObject.SetActive(false); //village
            }
            else {
                mailNewMark.gameObject.SetActive(Game.instance.GetFlag("mailTutorial") == null); // Mail
                itemNewMark.gameObject.SetActive(Game.instance.GetFlag("itemTutorial") == null); //Item
                zukanNewMark.gameObject.SetActive(Game.instance.GetFlag("zukanTutorial") == null); //Zukan
                optionsNewMark.gameObject.SetActive(Game.instance.GetFlag("optionTutorial") == null); //Options
                missionNewMark.gameObject.SetActive(Game.instance.GetFlag("missionTutorial") == null); //mission
                rankingNewMark.gameObject.SetActive(Game.instance.GetFlag("rankingTutorial") == null); //Ranking
                villageNewMark.gameObject.SetActive(Game.instance.GetFlag("muraTutorial") == null); //village
            }
        }

       public void Battle() {
            // Without ready heroes or troops, an alert with no callback is shown and no panel is
            // pushed.
            if (Game.instance.HasReadyHeroesOrTroops) {
                Debug.Log("Going to Battle");
				GuiController.instance.GoHome();
				GuiController.instance.PushPanel(GuiController.instance.battlePanel);
			}
			else {
				Debug.Log("Cannot Go to Battle");
                AlertPanel.Show(Language.Get("cannotBattleTitle", "UIStrings"),
                                 Language.Get("cannotBattleText", "UIStrings"),
                                 null,
                                hideBack: false);
			}
		}

        /// <summary>
        /// Hides a visible event panel so it does not cover the tutorial.
        /// </summary>
        IEnumerator HomeTutorial() {
            if (EventPanel.instance != null &&
                EventPanel.instance.alpha > 0) {
                EventPanel.instance.Hide();
            }

            yield return Tutorial.DoTutorialSeries("honkyo", 9);

            Vector3 offset = Vector3.zero;
            UISprite sprite = battleButton.GetComponent<UISprite>();
            if (sprite != null) {
                // Shifts the arrow left by half the battle button's width. For example, a width of
                // 200 gives an x offset of -100.
                offset = new Vector3(sprite.width * -0.5f, 0);
            }

            // Waits for the tutorial overlay to fade out completely before showing the arrow.
            while (Tutorial.instance.alpha != 0) {
                yield return null;
            }

            yield return StartCoroutine(Tutorial.ShowTutorialArrow(battleButton, offset, -90.0f));
            
            // The flag is set only after the arrow step completes. If the coroutine is stopped
            // earlier, FirstShow runs the tutorial again next time.
            Game.instance.SetFlag("HomeTutorial");
        }

        IEnumerator HomeKinomusuTutorial() {
            if (EventPanel.instance != null &&
                EventPanel.instance.alpha > 0) {
                EventPanel.instance.Hide();
            }

            bool foundAltar = false;
            // The tutorial needs at least one empty hero altar and at least one party hero.
            // Otherwise it logs and ends without setting its flag, so a later FirstShow tries
            // again.
            HeroAltar[] altars = FindObjectsOfType<HeroAltar>();
            foreach (HeroAltar altar in altars) {
                if (altar.heroInstance == null) {
                    foundAltar = true;
                    break;
                }
            }

            bool foundhero = false;
            foreach (HeroInstance hero in Game.instance.heroes) {
                if (hero.IsPartyMember) {
                    foundhero = true;
                    break;
                }
            }

            if (!foundhero || !foundAltar) {
                Debug.LogError("Can't do tutorial. Found Hero: " + foundhero + " Found Altar: " + foundAltar);
                yield break;
            }

            yield return Tutorial.DoTutorialSeries("honkyo_kinomusu", 1, 3);
            
            Vector3 offset = Vector3.zero;
            UISprite sprite = villageButton.GetComponent<UISprite>();
            if (sprite != null) {
                // Raises the arrow by half the village button's height.
                offset = new Vector3(0, sprite.height * 0.5f);
            }

            while (Tutorial.instance.alpha != 0) {
                yield return null;
            }

            yield return StartCoroutine(Tutorial.ShowTutorialArrow(villageButton, offset, 180.0f));
            
            Game.instance.SetFlag("HomeKinomusuTutorial");
        }

        private void OnDestroy() {
			GameClient.UnsubscribeEvent(EarnArchivementNoticeResponse, "EARN_ARCHIVEMENTS");
			GameClient.UnsubscribeEvent(NewMailNoticeResponse, "NEW_MAIL_RECEIVED");
		}

        /// <summary>
        /// Only increments the counter; Update turns it into the mail badge.
        /// </summary>
        private void NewMailNoticeResponse(GSData data) {
            Game.instance.noticeNewMail++;
        }

        private void EarnArchivementNoticeResponse(GSData data) {
            Game.instance.noticeEarnArchivement++;
        }

        private void Update() {
            // Update NewPanel notice
            shopNewMark.gameObject.SetActive(GuiController.instance.villagePanel.hasNewShopItem() );

            // Update NewContents notice
            UpdateTutorialNewMarks();

            // Update Mission notice
            if (Game.instance.noticeEarnArchivement > 0) {
                missionNotice.SetActive(true);
                missionNoticeLabel.text = Game.instance.noticeEarnArchivement.ToString();
            }
            else {
                missionNotice.SetActive(false);
            }

            // Update Chat notice
            if (Game.instance.noticeNewChat > 0) {
                chatNotice.SetActive(true);
                chatNoticeLabel.text = Game.instance.noticeNewChat.ToString();
            }
            else {
                chatNotice.SetActive(false);
            }

            // Update Mail notice
            if (Game.instance.noticeNewMail > 0) {
                mailNotice.SetActive(true);
                mailNoticeLabel.text = Game.instance.noticeNewMail.ToString();
            }
            else {
                mailNotice.SetActive(false);
            }
        }

        /// <summary>
        /// Bus messages are handled only while the panel is enabled, unlike the server events
        /// above.
        /// </summary>
        private void OnEnable() {
            GameServices.messageBus.Subscribe<GameMessage>(this);
        }

        private void OnDisable() {
            GameServices.messageBus.Unsubscribe<GameMessage>(this);
        }

        /// <summary>
        /// Message types not listed here are ignored.
        /// </summary>
        public void Handle(GameMessage message) {
            switch (message.type) {
                case GameMessage.Type.HeroCanLevelUp:
                    OnHeroCanLevelUp();
                    break;
                case GameMessage.Type.CanHarvestResource:
                    OnCanHarvestResource();
                    break;
                case GameMessage.Type.DidReceiveMail:
                    OnDidReceiveMail();
                    break;
                case GameMessage.Type.DidTrainTroop:
                    OnDidTrainTroop();
                    break;
                case GameMessage.Type.DidReceiveEngunRequest:
                    OnDidReceiveEngunRequest();
                    break;
                case GameMessage.Type.DidReceiveRaidRequest:
                    OnDidReceiveRaidRequest();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds notifications from the current Game.instance flags each time the panel finishes
        /// showing.
        /// </summary>
        protected override void PanelDidShow() {
            SetupNotifications();

            animation.Play("HomeHishokan");
        }

        /// <summary>
        /// Frees every slot, so the next PanelDidShow starts from an empty pool.
        /// </summary>
        protected override void PanelWillHide() {
            BreakdownNotifications();
        }

        public void SubPanelWillShow() {
            ShowBackground();
        }

        public void SubPanelWillHide() {
            HideBackground();
        }

        /// <summary>
        /// Uses a tweener on the background when there is one, so it fades; otherwise alpha is set
        /// directly.
        /// </summary>
        private void ShowBackground() {
            if (backgroundTexture) {
                var tween = backgroundTexture.As<UITweener>();
                if (tween) {
                    tween.PlayForward();
                }
                else {
                    backgroundTexture.alpha = 1;
                }
            }
        }

        private void HideBackground() {
            if (backgroundTexture) {
                var tween = backgroundTexture.As<UITweener>();
                if (tween) {
                    tween.PlayReverse();
                }
                else {
                    backgroundTexture.alpha = 0;
                }
            }
        }

        /// <summary>
        /// Scans the slots in order and returns an existing slot of the same type unchanged,
        /// without replacing its action. Failing that, it claims the first free slot, sets it up
        /// and shows it. Slots here are filled front to back and only cleared all together, so a
        /// matching slot is always found before any free one and a type never occupies two slots.
        /// When every slot is taken by other types, it returns null and nothing is shown.
        /// </summary>
        private Notification AddNotification(GameMessage.Type type, System.Action action) {
            Notification notice = null;

            foreach (var c in notifications) {
                if (c.type == type) {
                    notice = c;
                    break;
                }
                else if (c.type == GameMessage.Type.None) {
                    notice = c;
                    notice.OnTapAction = action;
                    notice.type = type;
                    notice.Show();
                    break;
                }
            }

            return notice;
        }

        private void RemoveAllNotifications() {
            foreach (var c in notifications) {
                c.OnTapAction = null;
                c.type = GameMessage.Type.None;
                c.Hide();
            }
        }

        /// <summary>
        /// Each flag maps to the same handler the bus uses, so notifications present before the
        /// panel showed also appear.
        /// </summary>
        private void SetupNotifications() {
            if (Game.instance.heroCanLevelUp) {
                OnHeroCanLevelUp();
            }

            if (Game.instance.canHarvestResource) {
                OnCanHarvestResource();
            }

            if (Game.instance.didReceiveMail) {
                OnDidReceiveMail();
            }

            if (Game.instance.didTrainTroop) {
                OnDidTrainTroop();
            }

            if (Game.instance.didReceiveEngunRequest) {
                OnDidReceiveEngunRequest();
            }

            if (Game.instance.didReceiveRaidRequest) {
                OnDidReceiveRaidRequest();
            }
        }

        private void BreakdownNotifications() {
            RemoveAllNotifications();
        }

        private void OnHeroCanLevelUp() {
            var notice = AddNotification(GameMessage.Type.HeroCanLevelUp,
                                         LevelUpHero);
        }

        private void LevelUpHero() {
            PushPanel<VillagePanel>();
        }

        private void OnCanHarvestResource() {
            var notice = AddNotification(GameMessage.Type.CanHarvestResource,
                                         HarvestResource);
        }

        private void HarvestResource() {
            PushPanel<VillagePanel>();
        }

        private void OnDidReceiveMail() {
            var notice = AddNotification(GameMessage.Type.DidReceiveMail,
                                         CollectMail);
        }

        private void CollectMail() {
            Debug.LogWarning("Collect mail feature not yet implemented.");
        }

        private void OnDidTrainTroop() {
            var notice = AddNotification(GameMessage.Type.DidTrainTroop,
                                         InspectTroop);
        }

        private void InspectTroop() {
            // Clears the flag so the next SetupNotifications does not re-add this notification.
            // The other actions leave their flags as they are.
            Game.instance.didTrainTroop = false;

            PushPanel<VillagePanel>();
        }

        private void OnDidReceiveEngunRequest() {
            var notice = AddNotification(GameMessage.Type.DidReceiveEngunRequest,
                                         AcceptEngunRequest);
        }

        private void AcceptEngunRequest() {
            Debug.LogWarning("Accept engun request feature not yet implemented.");
        }

        private void OnDidReceiveRaidRequest() {
            var notice = AddNotification(GameMessage.Type.DidReceiveRaidRequest,
                                         AcceptRaidRequest);
        }

        private void AcceptRaidRequest() {
            Debug.LogWarning("Accept raid request feature not yet implemented.");
        }
    }
}
