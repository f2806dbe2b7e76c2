/*
 * A horizontal carousel of FSpacer items driven by an RXScroller. Update must be called from
 * outside each frame. It applies the scroller's position as the negative x of the list. It then
 * either animates toward a target set by MoveToSpacer or eases to the item nearest the centre. A
 * short, nearly still tap on the selected item raises SpacerTapped, and a tap on any other item
 * moves to it. The selection highlight counter-shifts so it stays at the centre while the content
 * scrolls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
	public class HorizontalScrollList : FSpacer, FSingleTouchableInterface, FCapturedTouchableInterface
	{
		public delegate void HorizontalScrollListDelegate(FSpacer spacer);
		public event HorizontalScrollListDelegate SpacerTapped;

		private List<FSpacer> _spacers = new List<FSpacer>();
		private FSprite _background;
		private FContainer _selectionContainer;
		private FSprite _selection;

		private RXScroller _scroller;
		private float _scrollSpeed;
		private float _scrollStartX;
		private float _scrollPreviousX;

		private float _scrollerDestX;

		private float boundsMin;
		private float boundsMax;

		private float _currentSnapSpeed;

		private bool _isMoving;

		private FSpacer _selectedSpacer;


		public FSpacer selectedSpacer
		{
			
			get
			{
				return _selectedSpacer;
			}
		}

		public bool isMoving
		{
			get
			{
				return _isMoving;
			}
		}

		public HorizontalScrollList (List<FSpacer> spacers, Color backgroundColor, Color selectionColor) : base(FSpacerType.Horizontal, false)
		{
			marginTop = Defines.GUI_SPACING * 3;
			marginBottom = Defines.GUI_SPACING * 3;

			spacing = Defines.GUI_SPACING * 7;
			
			_background = new FSprite("Blank");
			_background.color = backgroundColor;
			_background.alpha = 0.9f;
			AddStaticChild(_background);

			_selectionContainer = new FContainer();
			AddStaticChild(_selectionContainer);

			_selection = new FSprite("Blank");
			_selection.color = selectionColor;
			_selection.alpha = 0.9f;
			_selectionContainer.AddChild(_selection);

			_spacers = spacers;

			foreach (FSpacer spacer in spacers)
			{
				AddChild(spacer);
			}

			UpdatePositions();

			// The background is four GUI widths wider than the content, so it still covers the
			// screen at the ends of the scroll range.
			_background.width = this.width + Core.guiWidth * 4;
			_background.height = this.height;

			// The highlight is a square with the list's height as its side.
			_selection.width = this.height;
			_selection.height = this.height;

			// The half-width terms cancel, so the scroll range runs from -width/2 to width/2,
			// which lets any item be brought to the centre.
			_scroller = new RXScroller(0, Core.guiHalfWidth - this.width * 0.5f - Core.guiHalfWidth, 0 - Core.guiHalfWidth + this.width * 0.5f + Core.guiHalfWidth);
		}

		public override void HandleAddedToStage ()
		{
			if (_scroller != null)
			{
				EnableSingleTouch();
			}

			// Clears motion left over from a previous time on stage.
			_currentSnapSpeed = 0;
			_isMoving = false;
			
			base.HandleAddedToStage ();
		}

		public void SelectSpacer(FSpacer spacer)
		{
			// Jumps straight to the spacer with no animation.
			_scroller.SetPos(spacer.x);
			_selectedSpacer = spacer;
		}

		public void MoveToSpacer(FSpacer spacer)
		{
			_isMoving = true;
			// Update animates toward this target and skips snapping until it arrives.
			_scrollerDestX = spacer.x;
			_selectedSpacer = spacer;
			spacer.MoveToFront();
		}

		private void SnapToClosestSpacer()
		{
			// No snapping while the user is dragging.
			if (_scroller.isDragging)
			{
				return;
			}

			FSpacer closestSpacer = null;
			float closestDist = float.MaxValue;

			foreach (FSpacer spacer in _spacers)
			{
				// spacer.x + x is the item's position relative to the list's origin after
				// scrolling, so the smallest absolute value is the item nearest the centre.
				float pos = spacer.x + x;
				float dist = Mathf.Abs(pos);

				if (dist < closestDist)
				{
					closestSpacer = spacer;
					closestDist = dist;
				}
			}

			if (closestSpacer != null && _scroller.GetPos() != closestSpacer.x)
			{
				_selectedSpacer = closestSpacer;
				_selectedSpacer.MoveToFront();

				// _currentSnapSpeed carries the SmoothDamp velocity from frame to frame. A smooth
				// time of 0.25 s gives a gentle settle.
				_scroller.SetPos(Mathf.SmoothDamp(_scroller.GetPos(), closestSpacer.x, ref _currentSnapSpeed, 0.25f));

				// Once within 0.1 units it snaps exactly, so the next frame finds no difference
				// and stops adjusting.
				if (Mathf.Abs(_scroller.GetPos() - closestSpacer.x) < 0.1f)
				{
					_isMoving = false;
					_scroller.SetPos(closestSpacer.x);
				}
			}
		}

		public void Update()
		{
			_scroller.Update();
			
			if (_isMoving)
			{
				// A shorter 0.1 s smooth time makes deliberate moves quicker than idle snapping.
				_scroller.SetPos(Mathf.SmoothDamp(_scroller.GetPos(), _scrollerDestX, ref _currentSnapSpeed, 0.1f));
				
				if (Mathf.Abs(_scroller.GetPos() - _scrollerDestX) < 0.1f)
				{
					_isMoving = false;
					_scroller.SetPos(_scrollerDestX);
				}
			}
			
			x = 0 - _scroller.GetPos();
			
			if (!_isMoving)
			{
				SnapToClosestSpacer();
			}
			
			// Cancels the list's scroll offset so the highlight stays at the centre.
			_selectionContainer.x = 0 - this.x;
		}

		private bool Inside(FTouch touch)
		{
			Vector2 localPos = GlobalToLocal(touch.position);
			// Only the vertical band is tested, so a touch anywhere across the screen's width at
			// the list's height counts.
			return (localPos.y >= -halfHeight && localPos.y <= halfHeight);
		}

		private
		double _touchStartTime;
		private Vector2
		_touchStartPos;
		
		public bool HandleSingleTouchBegan (FTouch touch)
		{
			if (!Inside(touch))
			{
				return false;
			}

			// A new touch cancels any move still in progress.
			_isMoving = false;

			_scroller.BeginDrag(touch.position.x);
			_scrollStartX = touch.position.x;
			
			_touchStartPos = touch.position;
			_touchStartTime = Time.timeSinceLevelLoad;

			return true;
		}

		public void HandleSingleTouchMoved (FTouch touch)
		{
			if (!Inside(touch))
			{
				// Dragging out of the band ends the drag, and later moves are ignored until a new
				// touch begins.
				_scroller.EndDrag(touch.position.x);
				return;
			}
			
			_scroller.UpdateDrag(touch.position.x);
		}

		public void HandleSingleTouchEnded (FTouch touch)
		{
			if (_scroller.isDragging)
			{
				_scroller.EndDrag(touch.position.x);
			}
			
			// A tap must last under 0.25 s and move under 20 units, so ordinary drags never select
			// an item.
			if ((Time.timeSinceLevelLoad - _touchStartTime) < 0.25)
			{
				float distance = NMMath.calcDistance(_touchStartPos.x, _touchStartPos.y, touch.position.x, touch.position.y);
				
				if (distance < 20.0f)
				{
					foreach (FSpacer spacer in _spacers)
					{
						Vector2 localPos = spacer.GlobalToLocal(touch.position);
						
						// Hit test in the spacer's own coordinates, where its bounds are centred
						// on zero.
						if (localPos.x > -spacer.width * 0.5f && localPos.x < spacer.width * 0.5f &&
						    localPos.y > -spacer.height * 0.5f && localPos.y < spacer.height * 0.5f)
						{
							if (spacer == _selectedSpacer)
							{
								if (SpacerTapped != null)
								{
									SpacerTapped(_selectedSpacer);
								}
							}
							else
							{
								MoveToSpacer(spacer);
							}
							// Only the first item hit is acted on.
							break;
						}
					}
				}
			}
		}

		public void HandleSingleTouchCanceled (FTouch touch)
		{
			if (_scroller.isDragging)
			{
				_scroller.EndDrag(touch.position.x);
			}
		}
	}
}
