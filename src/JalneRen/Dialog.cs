/*
 * A container that slides, scales or fades itself onto and off the screen, with an optional
 * darkening layer behind it. A subclass builds its content with StartContent, the Add helpers and
 * EndContent, then sizes a background to the laid-out content. Show or Hide records the current
 * pose as the base and sets the state. HandleUpdate is subscribed to Futile's update signal only
 * while the dialog is on a stage, and it moves the animation forward each frame. When progress
 * reaches 1 it fires DialogOpened, or removes the darkener and fires DialogClosed.
 */
using UnityEngine;

namespace JalneRen{
	public class Dialog : FContainer {
		public delegate void DialogEventHandler(Dialog dialog);
		public event DialogEventHandler DialogOpened;
		public event DialogEventHandler DialogClosed;

		public string dialogId;

		protected float _baseX;
		protected float _baseY;
		protected float _baseScale;
		protected float _baseAlpha;
		protected float _width;
		protected float _height;
		protected DialogAnimations _animation;
		protected float _progress;
		protected object _lastPressedButtonData;
		protected FNode _darkener;

		protected FSliceSprite _dialogBackground;

		protected FSliceSprite _headerBackground;
		protected FSpacer _headerSpacer;
		protected NMLabel _header;

		protected FSpacer _content;

		public float animationSpeed = 2.5f;

		/// <summary>
		/// Idle, Opening or Closing; HandleUpdate sets it back to Idle when an animation finishes.
		/// </summary>
		protected DialogStates _state = DialogStates.Idle;
		protected bool _darkenBackground = true;
		protected Color _darkenColor = Color.black;
		protected float _darkenAlpha = 0.8f;
		protected bool _darkenConsumesClicks = true;

		public Dialog(string dialogId) {
			this.dialogId = dialogId;
		}

		public object lastPressedButtonData {
			get {
				return _lastPressedButtonData;
			}
		}

		public virtual void Close() {
			// do nothing
		}

		public override void HandleAddedToStage() {
			// Subscribed when the dialog is added to a stage and unsubscribed when it is removed,
			// so animations only advance while the dialog is attached.
			Futile.instance.SignalUpdate += HandleUpdate;
			base.HandleAddedToStage();
		}
		 
		public override void HandleRemovedFromStage() {
			Futile.instance.SignalUpdate -= HandleUpdate;
			base.HandleRemovedFromStage();
		}

		/// <summary>
		/// Must run before AddHeader, AddDummy and AddDialogBackground, which all use _content.
		/// </summary>
		protected void StartContent(float spacing, float marginTop, float marginBottom, float marginLeft, float marginRight) {
			_content = new FSpacer(FSpacerType.Vertical);
			_content.spacing = spacing;
			_content.marginTop = marginTop;
			_content.marginBottom = marginBottom;
			_content.marginLeft = marginLeft;
			_content.marginRight = marginRight;
			AddChild(_content);
		}

		protected NMLabel AddHeader(Font font, int fontSize, string text, Color color, float maxWidth = float.MaxValue) {
			_headerSpacer = new FSpacer(FSpacerType.Vertical);
			_header = new NMLabel(font, text, fontSize);
			_header.color = color;
			_headerSpacer.AddChild(_header);
			_headerSpacer.UpdatePositions();
			// A header wider than maxWidth is scaled down to fit; a width of 500 with maxWidth 400
			// gives scale 0.8.
			if (_headerSpacer.width > maxWidth) {
				_headerSpacer.scale = maxWidth / _headerSpacer.width;
			}
			_content.AddChild(_headerSpacer);
			return _header;
		}

		protected FSprite AddDummy(float height) {
			return AddDummy(height, _content);
		}

		protected FSprite AddDummy(float height, FSpacer spacer) {
			// A sprite used only for its height, as vertical spacing inside the spacer.
			FSprite dummy = new FSprite("Empty");
			dummy.height = height;
			spacer.AddChild(dummy);
			return dummy;
		}

		protected virtual void EndContent() {
			_content.UpdatePositions();
		}

		protected void AddDialogBackground(string elementName) {
			// Sized from _content, so EndContent must have laid the content out first; each 10 is
			// the slice inset on one side.
			_dialogBackground = new FSliceSprite(elementName, _content.width, _content.height, 10, 10, 10, 10);
			AddChild(_dialogBackground);
			_dialogBackground.MoveToBack();
		}

		protected void FitToScreen(float height) {
			if (height > Futile.screen.height) {
				// Only ever shrinks: a dialog 1200 high on a 960-high screen gets scale 0.8, and
				// shorter dialogs keep their scale.
				scale = Futile.screen.height / height;
			}
		}

		public virtual void Show(DialogAnimations animation) {
			if (_darkenBackground) {
				if (_darkenConsumesClicks) {
					FButton darkener = new FButton("Blank");
					// Three screens wide and six screens high, so it covers the screen wherever
					// the dialog sits.
					darkener.sprite.width = Futile.screen.width * 3;
					darkener.sprite.height = Futile.screen.height * 6;
					darkener.sprite.color = _darkenColor;
					_darkener = darkener;
				}
				else {
					FSprite darkener = new FSprite("Blank");
					darkener.width = Futile.screen.width * 3;
					darkener.height = Futile.screen.height * 6;
					darkener.color = _darkenColor;
					_darkener = darkener;
				}
				_darkener.alpha = 0;
				AddChild(_darkener);
				// Moved to the back after any background has been added, so it ends up behind the
				// dialog body.
				_darkener.MoveToBack();
			}

			_animation = animation;
			_progress = 0;
			// The base pose is captured before the dialog is moved away, and the animations
			// interpolate toward it.
			_baseX = x;
			_baseY = y;
			_baseScale = scale;
			_baseAlpha = alpha;
			_state = DialogStates.Opening;
			// Parked far off-screen until the first HandleUpdate places it according to the
			// animation.
			x = -Futile.screen.width * 10;
			SoundPlayer.instance.PlaySoundDelayed("Dialog_Open", 0.25f);
		}

		public virtual void Hide(DialogAnimations animation) {
			_animation = animation;
			_progress = 0;
			// Hide starts from wherever the dialog is at that moment.
			_baseX = x;
			_baseY = y;
			_baseScale = scale;
			_baseAlpha = alpha;
			_state = DialogStates.Closing;
			SoundPlayer.instance.PlaySoundDelayed("Dialog_Close", 0.25f);
		}

		public virtual void HandleUpdate() {
			if (_animation != DialogAnimations.None) {
				// With animationSpeed 2.5, an animation lasts 0.4 s of frame time.
				_progress += Time.deltaTime * animationSpeed;
				if (_progress >= 1) {
					_progress = 1;
				}
			}

			switch (_animation) {
				case DialogAnimations.Instant:
					// Instant finishes on the first update, so Opened or Closed fires in that same
					// frame.
					_progress = 1;
					x = _baseX;
					break;
				case DialogAnimations.SlideLeft:
					float normalizedValue = NMMath.EaseInOutBack(_progress);
					if (_state == DialogStates.Opening) {
						// Opening slides in from one screen width to the left of the base
						// position; closing slides back out the same way.
						x = NMMath.Lerp(_baseX - Futile.screen.width, _baseX, normalizedValue);
					} else {
						x = NMMath.Lerp(_baseX, _baseX - Futile.screen.width, normalizedValue);
					}
					y = _baseY;
					break;
				case DialogAnimations.SlideRight:
					normalizedValue = NMMath.EaseInOutBack(_progress);
					if (_state == DialogStates.Opening) {
						x = NMMath.Lerp(_baseX + Futile.screen.width, _baseX, normalizedValue);
					} else {
						x = NMMath.Lerp(_baseX, _baseX + Futile.screen.width, normalizedValue);
					}
					y = _baseY;
					break;
				case DialogAnimations.SlideUp:
					normalizedValue = NMMath.EaseInOutSine(_progress);
					x = _baseX;
					if (_state == DialogStates.Opening) {
						y = NMMath.Lerp(_baseY - Futile.screen.height, _baseY, normalizedValue);
					} else {
						y = NMMath.Lerp(_baseY, _baseY - Futile.screen.height, normalizedValue);
					}
					break;
				case DialogAnimations.SlideDown:
					normalizedValue = NMMath.EaseInOutSine(_progress);
					x = _baseX;
					if (_state == DialogStates.Opening) {
						y = NMMath.Lerp(_baseY + Futile.screen.height, _baseY, normalizedValue);
					} else {
						y = NMMath.Lerp(_baseY, _baseY + Futile.screen.height, normalizedValue);
					}
					break;
				case DialogAnimations.GrowShrink:
					x = _baseX;
					y = _baseY;
					if (_state == DialogStates.Opening) {
						normalizedValue = NMMath.EaseOutBack(_progress);
						// Scale grows from 0 to the base scale when opening and shrinks back to 0
						// when closing.
						scale = NMMath.Lerp(0, _baseScale, normalizedValue);
					} else {
						normalizedValue = NMMath.EaseInBack(_progress);
						scale = NMMath.Lerp(_baseScale, 0, normalizedValue);
					}
					break;
				case DialogAnimations.GrowShrinkAlpha:
					normalizedValue = NMMath.EaseInOutBack(_progress);
					x = _baseX;
					y = _baseY;
					if (_state == DialogStates.Opening) {
						// Opening starts from scale 0.6 and alpha 0 rather than from nothing.
						scale = NMMath.Lerp(0.6f, _baseScale, normalizedValue);
						alpha = NMMath.Lerp(0, _baseAlpha, normalizedValue);
					} else {
						scale = NMMath.Lerp(_baseScale, 0.6f, normalizedValue);
						alpha = NMMath.Lerp(_baseAlpha, 0, normalizedValue);
					}
					break;
			}

			// The darkener fades with the same progress as the dialog, up to _darkenAlpha (0.8 by
			// default).
			if (_darkenBackground && _darkener != null) {
				float normalizedValue = NMMath.EaseInOutBack(_progress);
				switch (_state) {
					case DialogStates.Opening:
						_darkener.alpha = NMMath.Lerp(0, _darkenAlpha, normalizedValue);
						break;
					case DialogStates.Closing:
						_darkener.alpha = NMMath.Lerp(_darkenAlpha, 0, normalizedValue);
						break;
				}
			}

			// Completion runs once, because resetting _animation to None stops both further
			// progress and this block.
			if (_animation != DialogAnimations.None && _progress >= 1) {
				switch (_state) {
					case DialogStates.Opening:
						Opened();
						break;
					case DialogStates.Closing:
						if (_darkener != null) {
							// The darkener is removed only after a close; after an open it stays
							// at _darkenAlpha.
							_darkener.RemoveFromContainer();
							_darkener = null;
						}
						Closed();
						break;
				}
				_animation = DialogAnimations.None;
				_state = DialogStates.Idle;
			}
		}

		public virtual void StartShow() {
		}

		public virtual void StartRemove() {
		}

		/// <summary>
		/// Overrides must call the base method, or DialogOpened will no longer fire.
		/// </summary>
		public virtual void Opened() {
			if (DialogOpened != null) {
				DialogOpened(this);
			}
		}

		public virtual void Closed() {
			if (DialogClosed != null) {
				DialogClosed(this);
			}
		}
	}
}
