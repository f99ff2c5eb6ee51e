/*
 * Shrine that, for one lunar coin, damages every non-player body by a random share of its full
 * health and may hurt the buyer.
 */
using System;
using RoR2;
using Object = UnityEngine.Object;

namespace TooManyShrines.Shrine
{
	public sealed class ShrineOfRedemptionBehaviour : CustomShrineBehaviour
	{
        // Custom statistics.
        public float minDamageFraction = 0.4f;
        public float maxDamageFraction = 1f;
        public float selfDamageFraction = 0.50f;
        public float selfDamageChance = 0.30f;

        public override void SetDefaults()
        {
            base.SetDefaults();
            onUseMessageText = "You watch them drown in their own blood.";
            SetPurchaseInteractionDefaults("Shrine of Redemption", "Offer to Shrine of Redemption", CostTypeIndex.LunarCoin, 1, false);
		}

        public override void OnPurchaseEvent(Interactor interactor)
        {
            base.OnPurchaseEvent(interactor);
            // A new unseeded generator per purchase supplies both the damage rolls and the
            // self-damage roll.
            Random r = new Random();

            foreach(CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (body.isPlayerControlled) continue;

                // Damage is full health times a roll clamped to 0.4 to 1: a roll of 0.25 deals
                // 40%, a roll of 0.7 deals 70%.
                body.healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = interactor.gameObject,
                    damage = body.healthComponent.fullHealth * UnityEngine.Mathf.Clamp((float)r.NextDouble(), minDamageFraction, maxDamageFraction)
                });
            }
            // With a 0.30 chance the buyer's body, if it has one, loses half its max health, with
            // no attacker set.
            if (r.NextDouble() < selfDamageChance)
            {
                CharacterBody body = interactor.gameObject.GetComponent<CharacterBody>();
                body?.healthComponent?.TakeDamage(new DamageInfo
                {
                    damage = body.maxHealth * selfDamageFraction
                });
            }
        }
    }
}
