/*
 * Main boss: a boulder with a skull and spikes that drops in from above, sways across the play
 * area and periodically spawns mini bosses through BallBlastGame. The spawn interval and mini-boss
 * cap are fixed at construction from the current level. Update replaces the base ball update with
 * its own movement, followed by bump and position sync.
 */
namespace JalneRen {
	using UnityEngine;

	public class BossEight : Boss {
		FSprite _skull;
		FSprite _spikes;

		float _baseX;
		float _baseY;
		float _moveProgress;
		float _appearProgress;
		float _spitTimer;
		float _spitTime;

		int _maxNrOfMiniBosses;

		public BossEight (long hitPoints) {
			_skull = new FSprite("Skull");
			AddChild(_skull);

			_spikes = new FSprite("Themes/Spikes");
			AddChild(_spikes);

			_baseX = 0;
			_baseY = Core.gameHalfHeight * 0.25f;
			isMainBoss = true;

			// At level 50 this gives a 3.25 s spawn interval and a cap of 4 (2 to 6, truncated).
			_spitTime = NMMath.Lerp_clamp_ease(5, 1.5f, (Stats.instance.currentLevel / 100.0f), EaseMethods.easeMethodLinear);
			_maxNrOfMiniBosses = (int)NMMath.Lerp_clamp_ease(2, 6, (Stats.instance.currentLevel / 100.0f), EaseMethods.easeMethodLinear);

			Debug.Log("_spitTime: " + _spitTime);
			Debug.Log("_maxNrOfMiniBosses: " + _maxNrOfMiniBosses);

			// Runs last: the Reset override sizes the skull and spikes and copies _spitTime into
			// the timer, so all three must already be set.
			Reset(4, hitPoints);
		}

		public override void Reset (int size, long value) {
			base.Reset(size, value);

			_ball.SetElementByName("Themes/Boulder");
			_label.isVisible = false;
			_labelShadow.isVisible = false;

			_skull.width = _ball.width * 0.65f;
			_skull.height = _ball.height * 0.65f;

			_spikes.scale = _ball.scale * 1.1f;

			_spitTimer = _spitTime;
		}

		public override bool CollidesWith (Bullet bullet) {
			// A cheap vertical band check skips the circle test for bullets above or below the
			// boss.
			if (bullet.y >= y - height * 0.5f && bullet.y <= y + height * 0.5f) {
				return NMMath.PointIsInsideCircle(bullet.GetPosition(), x, y, radius);
			}

			return false;
		}

		protected override void UpdateAppearing () {
			float dt = Core.time * 0.6f;
			_moveProgress += dt * 2.5f;

			_appearProgress += Core.time * 0.35f;
			// The y offset starts a full game height up and eases to 0 over about 2.9 s (0.35 per
			// second), overshooting slightly with the back ease.
			float yWarp = NMMath.Lerp_clamp_ease(Core.gameHeight, 0, _appearProgress, EaseMethods.easeMethodOutBack);

			// The horizontal swing keeps the ball's edge inside the half width; the vertical bob
			// runs at twice that frequency with an amplitude of 0.3 ball heights.
			_xPos = _baseX + Mathf.Sin(_moveProgress) * (Core.gameHalfWidth - (_ball.width * 0.5f));
			_yPos = _baseY + (Mathf.Cos(_moveProgress * 2) * _ball.height * 0.3f) + yWarp;

			if (_appearProgress >= 1) {
				_appearProgress = 0;
				ballState = BallStates.Normal;
			}
		}

		protected override void UpdateNormal () {
			float dt = Core.time * 0.6f;
			_moveProgress += dt * 2.5f;

			_xPos = _baseX + Mathf.Sin(_moveProgress) * (Core.gameHalfWidth - (_ball.width * 0.5f));
			_yPos = _baseY + (Mathf.Cos(_moveProgress * 2) * _ball.height * 0.3f);

			_ballRotation += Core.time * _rotationSpeed;
			_ball.rotation = _ballRotation;
			if (_spikes != null) _spikes.rotation = _ballRotation;
			_labelShadow.rotation = _ballRotation;
			_label.rotation = _ballRotation;

			// Spit 
			_spitTimer -= Core.time;
			// With a cap of 4, spawning continues while fewer than 5 bosses are active. When that
			// limit is reached the timer is left at or below 0, so a spawn follows as soon as a
			// slot frees.
			if (_spitTimer <= 0 && BallBlastGame.instance.nrOfActiveBosses < _maxNrOfMiniBosses + 1) {
				BallBlastGame.instance.SpawnBossBall(_xPos, _yPos);
				_spitTimer = _spitTime;
			}
		}

		public override Color CalcBallColor (float value) {
			return RXColor.GetColorFromHex(0x222222);
		}

		public override void UpdateLabels () {
			base.UpdateLabels();
			_skull.color = Color.white;
			
			_spikes.color = Color.Lerp(_ball.color, Color.black, 0.5f);
		}

		protected override void Bump () {
			base.Bump();
			
			_skull.color = Color.Lerp(Color.white, Color.red, NMMath.C_curve(_bumpProgress));
		}

		public override void Update () {
			if (_labelsAreDirty) UpdateLabels();
			
			switch (ballState) {
			case BallStates.Appearing:
				UpdateAppearing();
				break;
			case BallStates.Normal:
				UpdateNormal();
				break;
			}
			Bump();
			SyncPos();

			_spikes.rotation = _ballRotation;
		}
	}
}
