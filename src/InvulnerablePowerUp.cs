/*
 * Grows the owner to 1.35 scale over 0.7 seconds on enable and shrinks it back to 1 over 0.5
 * seconds on disable, by appending tweens to ActiveSequence.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class InvulnerablePowerUp : PowerUp
{

    public override string GetName()
    {
        return "Invulnerable";
    }

    protected override void OnPowerUpDisable()
    {
        ActiveSequence.Append(Owner.transform.DOScale(1, 0.5f));
    }


    protected override void OnPowerUpEnable()
    {
        ActiveSequence.Append(Owner.transform.DOScale(1.35f, 0.7f));
    }
}
