/*
 * Singleton boss-fight banner on the GUI stage. The label slides in from the right and the skull
 * badge from the left over a growing background strip, stays for 2 s, then slides back out. It is
 * built lazily on the first Show, which also adds it to stageGui. Update then steps through
 * Opening, Open, Closing and Closed while the banner is visible, and colors follow ThemeSwitched
 * while it is on stage.
 */
namespace JalneRen {
	using UnityEngine;

	public class BossMessage : FSpacer {
		static BossMessage _instance;

		BossMessageStates _bossMessageState;
		
		float _progress;

		FSprite _background;
		NMLabel _label;
		FSprite _badge;

		float _labelShowX;
		float _badgeShowX;
		
		float _labelHideX;
		float _badgeHideX;

		public BossMessage () : base(FSpacerType.Horizontal, false) {
		}

		public static BossMessage instance {
			get {
				if (_instance == null) {
					_instance = new BossMessage();
				}
				return _instance;
			}
		}

		public override void HandleAddedToStage () {
			base.HandleAddedToStage();
			ListenForUpdate(Update);

			ThemeManager.instance.ThemeSwitched += UpdateColors;
		}

		public override void HandleRemovedFromStage() {
			RemoveListenForUpdate();
			ThemeManager.instance.ThemeSwitched -= UpdateColors;
			base.HandleRemovedFromStage ();
		}

		void Init () {
			spacing = Defines.GUI_SPACING * 2.0f;

			marginTop = Defines.GUI_SPACING * 1.0f;
			marginBottom = Defines.GUI_SPACING * 1.0f;

			_badge = new FSprite("Skull");
			_badge.scale = 0.5f;
			AddChild(_badge);

			_label = new NMLabel(Assets.font, TextManager.GetInstance().GetText("BOSS_FIGHT"), Defines.textFontSize, -1, -1); 
			AddChild(_label);

			// Layout must run before the show positions are read from the children and before
			// height is used to size the background.
			UpdatePositions();

			_background = new FSliceSprite("Shadow", Core.guiWidth * 1.2f, height, 5, 5, 5, 5);
			AddStaticChild(_background);
			_background.MoveToBack();

			_labelShowX = _label.x;
			_badgeShowX = _badge.x;

			// Hidden positions place each element just past opposite screen edges, with half its
			// width outside.
			_labelHideX = Core.guiHalfWidth + (_label.width * 0.5f);
			_badgeHideX = -Core.guiHalfWidth - (_badge.width * 0.5f);

			UpdateColors();
		}

		public void UpdateColors () {
			_background.color = ThemeManager.instance.menuColor;
			_badge.color = ThemeManager.instance.textColor;
			_label.color = ThemeManager.instance.textColor;
		}

		public void Show () {
			if (_background == null) Init();

			isVisible = true;

			if (isOnStage == false) {
				BallBlastMain.stageGui.AddChild(BossMessage.instance);
			}

			_background.scaleY = 0;
			_label.x = _labelHideX;
			_badge.x = _badgeHideX;
			// Starts tilted 5 to 10 degrees and turns back 2 degrees per second of Core.time
			// through every phase.
			rotation = NMRandom.Range(5, 10);

			y = Core.guiHalfHeight * 0.25f;

			_bossMessageState = BossMessageStates.Opening;
			_progress = 0;
		}

		public void Hide () {
			// Because progress is reset, a Hide during Opening jumps straight to sliding out from
			// the show positions.
			_bossMessageState = BossMessageStates.Closing;
			_progress = 0;
		}

		public void Update () {
			if (_isVisible == false) return;

			switch (_bossMessageState) {
			case BossMessageStates.Closed:
				break;
			case BossMessageStates.Opening:
				// Opening and Closing each take 1/3 s (3 per second); Open holds for 2 s.
				_progress += Core.time * 3;
				_label.x = NMMath.Lerp_clamp_ease(_labelHideX, _labelShowX, _progress, EaseMethods.easeMethodOutBack);
				_badge.x = NMMath.Lerp_clamp_ease(_badgeHideX, _badgeShowX, _progress, EaseMethods.easeMethodOutBack);

				_background.scaleY = NMMath.Lerp_clamp_ease(0, 1, _progress, EaseMethods.easeMethodLinear);

				rotation -= Core.time * 2;

				if (_progress >= 1) {
					_progress = 0;
					_bossMessageState = BossMessageStates.Open;
				}
				break;
			case BossMessageStates.Open:
				_progress += Core.time;

				rotation -= Core.time * 2;

				if (_progress >= 2) {
					Hide();
				}
				break;

			case BossMessageStates.Closing:
				_progress += Core.time * 3;
				_label.x = NMMath.Lerp_clamp_ease(_labelShowX, _labelHideX, _progress, EaseMethods.easeMethodInBack);
				_badge.x = NMMath.Lerp_clamp_ease(_badgeShowX, _badgeHideX, _progress, EaseMethods.easeMethodInBack);

				_background.scaleY = NMMath.Lerp_clamp_ease(1, 0, _progress, EaseMethods.easeMethodLinear);

				rotation -= Core.time * 2;

				if (_progress >= 1) {
					// Becoming invisible stops Update at its first check, while the banner stays
					// on stage for the next Show.
					isVisible = false;
					_progress = 0;
					_bossMessageState = BossMessageStates.Closed;
				}
				break;
			}
		}
	}
}
