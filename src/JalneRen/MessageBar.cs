/*
 * Shows queued banners one at a time from the top of the screen, as a lazily created singleton.
 * Callers queue plain messages with a header, text and badge, or progress messages whose
 * percentage counts from a start to an end value. Update(time) has to be called each frame with
 * the elapsed time: it moves the current message through Delay, Appearing, Showing and
 * Disappearing, and when none is active it dequeues the next one and lays out its widgets. The bar
 * adds itself to stageMessageBar when a message appears and removes itself when it has gone.
 * Message objects come from a pool and go back to it after use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
	public class MessageBar: FContainer
	{
		#region Message
		
		/// <summary>
		/// A queued banner, kept in a pool. The add methods set each field its type reads, because
		/// a pooled object keeps values from earlier use.
		/// </summary>
		private class Message
        {
			public MessageTypes messageType;
			public string header;
			public string text;

			public float startPercentage;
			public float endPercentage;

			public string badgeElement;
			public float badgeScale;

			public string challengeId;

			public float time;
			public float delay;

			public MessageStates state;
		}

		#endregion

		#region Singleton
		
		private static MessageBar _instance = null;
		
		#endregion

		#region Private Varaibles

		private FSliceSprite _background;
		private FSpacer _spacerMain;

		private FSprite _badge;
		private FSpacer _spacerText;
		private NMLabel _labelHeader;
		private NMLabel _labelText;

		/// <summary>
		/// Returned to in Update when a message finishes disappearing.
		/// </summary>
		private ObjectPool<Message> _messagePool = new ObjectPool<Message>(() =>
                                                                       {
                                                                           return new Message();
                                                                       }
                                                                       );
		/// <summary>
		/// First in, first out: Update always takes index 0.
		/// </summary>
		private List<Message> _messageQueue = new List<Message>();

		private Message _message = null;

		private float _startY;
		private float _endY;
		
		/// <summary>
		/// Reused by every state: seconds in Delay and Showing, and a 0-to-1 fraction in Appearing
		/// and Disappearing. It is reset to 0 at each change of state.
		/// </summary>
		private float _progress = 0;

		#endregion

		#region Public Varaibles

		public Color headerColor = Color.yellow;
		public Color textColor = Color.white;

		#endregion

		private MessageBar()
		{
		}

		#region Properties

		public static MessageBar instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MessageBar();
				}
				return _instance;
			}
		}

		#endregion

		public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
		{
			base.Redraw(shouldForceDirty, shouldUpdateDepth);
		}

		/// <summary>
		/// Clears the singleton, so the next access to instance builds a new, empty bar.
		/// </summary>
		public void Destroy()
        {
            RemoveFromContainer();
            _instance = null;
        }

		public bool IsMessageOpen()
        {
			// False once Disappearing has started, so a caller can queue or show something else
			// while the bar slides out.
			return _message != null && (_message.state == MessageStates.Delay || _message.state == MessageStates.Appearing || _message.state == MessageStates.Showing);
		}

		public int GetQueueLength()
        {
			return _messageQueue.Count;
        }

		public void AddMessageToQueue(string header, string text, string badgeElement, float badgeScale, float time = 3f)
        {
			// Messages queued before assets are loaded are dropped silently.
			if (!Assets.instance.loaded)
				return;
			
			Message message = _messagePool.GetObject();

			message.messageType = MessageTypes.Message;

			message.header = header;
			message.text = text;
			message.badgeElement = badgeElement;
			message.badgeScale = badgeScale;
			message.challengeId = null;
			message.time = time;
			// Zero delay: the message leaves Delay on the first Update after it is dequeued.
			message.delay = 0;
			message.state = MessageStates.Delay;

            _messageQueue.Add(message);
		}

		/// <summary>
		/// text must contain a {0} item; it receives the percentage with one decimal, so 42.5 shows
		/// as "42.5".
		/// </summary>
		public void AddProgressToQueue(string text, float startPercentage, float endPercentage, float delay, float time = 3f)
        {
			if (!Assets.instance.loaded)
				return;
			
			Message message = _messagePool.GetObject();

			message.messageType = MessageTypes.Progress;
			message.header = string.Empty;
			message.text = text;
			message.startPercentage = startPercentage;
			message.endPercentage = endPercentage;
			message.badgeElement = null;
			message.badgeScale = 0;
			message.challengeId = null;
			message.time = time;
			message.delay = delay;
			message.state = MessageStates.Delay;

            _messageQueue.Add(message);
        }

		public void RemoveMessage()
        {
			// Ends the current message early. Showing reads time <= 0 on its next frame; a message
			// still in Delay or Appearing moves on and leaves on its first Showing frame.
			if (_message != null)
				_message.time = 0f;
		}

		private void Init()
		{
			_spacerMain = new FSpacer(FSpacerType.Horizontal, false);
			// Layout changes only on explicit UpdatePositions calls, which Update makes after
			// filling in a message.
			_spacerMain.autoUpdate = false;
			_spacerMain.spacing = Defines.GUI_SPACING;
			_spacerMain.marginBottom = Defines.GUI_SPACING;
			_spacerMain.marginTop = Defines.GUI_SPACING;
			AddChild(_spacerMain);
			
			// Starts off screen above the top.
			_spacerMain.y = Futile.screen.height;

			_background = new FSliceSprite("Blank", Futile.screen.width, 100f, 0, 30, 0, 30);
			_background.color = Color.black;
			_background.alpha = 0.5f;
			_spacerMain.AddStaticChild(_background);


			_badge = new FSprite("Blank");
			_spacerMain.AddChild(_badge);


			_spacerText = new FSpacer(FSpacerType.Vertical, false);
			_spacerText.spacing = Defines.GUI_SPACING * 2;
			_spacerMain.AddChild(_spacerText);

            
			_labelHeader = new NMLabel(Assets.font, string.Empty, Defines.textFontSizeSmall);
			// Labels and badge are removed and re-added for every message, so the labels must not
			// be destroyed when they leave the stage.
			_labelHeader.shouldDestroyOnRemoveFromStage = false;
			_labelHeader.color = ThemeManager.instance.headerColor;

			_labelHeader.textAlignment = TextAlignment.Left;

			_spacerText.AddChild(_labelHeader);


			_labelText = new NMLabel(Assets.font, string.Empty, Defines.textFontSizeSmall);
			_labelText.shouldDestroyOnRemoveFromStage = false;
			_labelText.textAlignment = TextAlignment.Left;
			_labelText.color = ThemeManager.instance.textColor;
			_spacerText.AddChild(_labelText);
		}


		public void Update(float time)
		{
			if (_message != null)
			{
				switch (_message.state)
				{

					case MessageStates.Delay:

						_progress += time;
						if (_progress >= _message.delay)
						{
							_message.state = MessageStates.Appearing;
							_progress = 0;
						}

						break;

					case MessageStates.Appearing:

						if (this.stage == null)
						{
							// The bar is only on stage while a message is visible.
							BallBlastMain.stageMessageBar.AddChild(this);
						}

						// Time times 5 makes the slide last 0.2 seconds, eased out along a sine
						// curve.
						_progress += time * 5;
						_spacerMain.y = Mathf.Lerp(_startY, _endY, NMMath.EaseOutSine(_progress));

						if (_progress >= 1)
						{
							_message.state = MessageStates.Showing;
							_progress = 0;
						}

						break;

					case MessageStates.Showing:

						_message.time -= time;
						_spacerMain.y = _endY;

                        if (_message.messageType == MessageTypes.Progress)
                        {
                            float oldProgress = _progress;

                            _progress += time;

                            // During the 0.5 s to 1 s of Showing the percentage counts up. With
                            // start 20, end 40 and _progress 0.75, the fraction is 0.5 and the
                            // text shows 30.0.
                            if (_progress > 0.5f && _progress < 1f)
                            {
                                float percentageProgress = (_progress - 0.5f) * 2f;

                                float percentage = NMMath.Lerp(_message.startPercentage, _message.endPercentage, percentageProgress);

                                _labelText.text = string.Format(_message.text, percentage.ToString("N1"));
                            }

                            // Frames can skip past 1 s, so the exact end value is written once
                            // when _progress crosses 1.
                            if (oldProgress < 1f && _progress >= 1f)
                            {
                                _labelText.text = string.Format(_message.text, _message.endPercentage.ToString("N1"));
                            }
                        }

						if (_message.time <= 0)
						{
							_message.state = MessageStates.Disappearing;
							_progress = 0;
						}

						break;

					case MessageStates.Disappearing:

						_progress += time * 5;
						_spacerMain.y = Mathf.Lerp(_endY, _startY, NMMath.EaseInSine(_progress));

						if (_progress >= 1)
						{
							// Reset off screen, then the message goes back to the pool and the bar
							// leaves the stage until the next message.
							_spacerMain.y = Futile.screen.height;
							_progress = 0;
							_messagePool.PutObject(_message);
							_message = null;
							RemoveFromContainer();
						}

						break;
				}

			}
			else if (_messageQueue.Count > 0)
			{
				if (_spacerMain == null)
					Init();

				// Every child is detached so each layout starts from an empty spacer, whatever the
				// previous message type added.
				_spacerMain.RemoveAllChildren();
				_spacerText.RemoveAllChildren();

                _background.RemoveFromContainer();
                _badge.RemoveFromContainer();
				_labelText.RemoveFromContainer();
				_labelHeader.RemoveFromContainer();

				_background.color = Color.black;
				// Colours are read from the theme again, as the theme may have switched since the
				// last message.
				_labelText.color = ThemeManager.instance.textColor;
				_labelHeader.color = ThemeManager.instance.headerColor;

				_message = _messageQueue[0];

				_messageQueue.Remove(_message);

				switch (_message.messageType)
				{
					case MessageTypes.Message:
						
						_badge.SetElementByName(_message.badgeElement);
						_badge.scale = _message.badgeScale;
						
						// Text wraps to the screen width minus the badge, three spacings and 5
						// more units.
						float labelWidthMax = Futile.screen.width - _badge.width - (Defines.GUI_SPACING * 3) - 5;
						
						_spacerMain.AddChild(_badge);
						
						_labelHeader.text = _message.header;
						_spacerText.AddChild(_labelHeader);
						
						_labelText.text = _message.text;
						Effects.WrapToFitWidth(_labelText, labelWidthMax);
						_spacerText.AddChild(_labelText);
						
						
						_spacerText.UpdatePositions();
						
						// Offsetting each label by half its width lines its left edge up with the
						// left edge of the text column.
						_labelText.x = (-_spacerText.width * 0.5f) + _labelText.width * 0.5f;
						_labelHeader.x = (-_spacerText.width * 0.5f) + _labelHeader.width * 0.5f;
						
						_spacerMain.AddChild(_spacerText);
						
						_spacerMain.UpdatePositions();
						
						// The badge is pinned to the left screen edge; the text column starts two
						// spacings to its right.
						_badge.x = -Futile.screen.halfWidth + (_badge.width * 0.5f) + Defines.GUI_SPACING;
						
						_spacerText.x = _badge.x + (_badge.width * 0.5f) + (_spacerText.width * 0.5f) + Defines.GUI_SPACING * 2;
						
						_background.width = Futile.screen.width;
						_background.height = _spacerMain.height + (Defines.GUI_SPACING * 1);
						_badge.y = (_spacerMain.height * 0.5f) - (_badge.height * 0.5f) - Defines.GUI_SPACING;
						
						// For example, with halfHeight 568 and a background 100 high, the bar
						// starts at 618, fully above the screen, and stops at 518 minus the top
						// safe area.
						_startY = Futile.screen.halfHeight + (_background.height * 0.5f);
						_endY = Futile.screen.halfHeight - (_background.height * 0.5f) - Core.safeAreaTop;

						break;

					case MessageTypes.Progress:

						_labelText.text = string.Format(_message.text, _message.startPercentage.ToString("N1"));
						_spacerText.AddChild(_labelText);
						
						
						_spacerText.UpdatePositions();
						
						_spacerMain.AddChild(_spacerText);
						
						_spacerMain.UpdatePositions();
						
                        _background.width = Futile.screen.width;
						_background.height = _spacerMain.height + (Defines.GUI_SPACING * 1);
						
						_labelText.x = 0;
						
						_startY = Futile.screen.halfHeight + (_background.height * 0.5f);
						// Progress banners have no badge or header, keep centred text and do not
						// subtract the top safe area.
						_endY = Futile.screen.halfHeight - (_background.height * 0.5f);

						break;
				}

				// The background is added last and moved to the back so it draws behind the badge
				// and text.
				_spacerMain.AddStaticChild(_background);
				_background.MoveToBack();

				_spacerMain.y = _startY;
			}
		}

		#region Enums

		private enum MessageStates
		{
			Delay,
			Appearing,
			Showing,
			Disappearing
		}

		private enum MessageTypes
		{
			Message,
			Progress
		}

		#endregion
    }
}
