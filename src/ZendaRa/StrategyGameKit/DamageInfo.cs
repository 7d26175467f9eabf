/*
 * Carries one hit from a DamageBox_Warrior to a hurt box: the box, the hit part and bone names,
 * the struck Collider2D, optional projectile data and the causer velocity. The short constructor
 * leaves everything but the box unset for later assignment. Clear empties these fields.
 */
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    public class DamageInfo
    {
        private DamageBox_Warrior damageBox;

        public DamageInfo(DamageBox_Warrior damageBox, Vector3 causerVelocity, ProjectileData projectileData)
        {
            this.damageBox = damageBox;
            this.damageCauserVelocity = causerVelocity;
            this.ProjectileData = projectileData;
        }

        public DamageInfo(DamageBox_Warrior damageBox)
        {
            this.damageBox = damageBox;
        }

        public DamageBox_Warrior DamageBox
        {
            get
            {
                return this.damageBox;
            }
            set
            {
                this.damageBox = value;
            }
        }

        public virtual string HurtPart { get; set; }

        public virtual string BoneName { get; set; }

        public virtual Collider2D Collider2D { get; set; }

        public virtual ProjectileData ProjectileData { get; set; }

        /// <summary>
        /// The constructor's Vector3 velocity is stored here as a Vector2, which drops z.
        /// </summary>
        public virtual Vector2 damageCauserVelocity { get; set; }

        /// <summary>
        /// Leaves Collider2D as it is and sets HurtPart to an empty string rather than null.
        /// </summary>
        public void Clear()
        {
            this.damageBox = null;
            this.HurtPart = string.Empty;
            this.BoneName = null;
            this.ProjectileData = null;
            this.damageCauserVelocity = Vector2.zero;
        }
    }
}
