/*
 * Shared base for boss balls; by default CollidesWith reports no hit.
 */
namespace JalneRen {
	using UnityEngine;

	public class Boss : Ball {
		public BossStates bossState;
		public bool isMainBoss;

		public virtual bool CollidesWith (Bullet bullet) {
			return false;
		}
	
		public override void Update () {
			base.Update();
		}
	}
}
