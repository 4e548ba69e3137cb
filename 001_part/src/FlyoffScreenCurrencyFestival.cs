/*
 * Flyoff whose resource type is the active festival currency, set before base Awake.
 */
using UnityEngine;

public class FlyoffScreenCurrencyFestival : FlyoffPlayerResource
{
  protected override void Awake()
  {
    m_player_resource_type = FestivalManager.ActiveCurrencyFestival;
    base.Awake();
  }
}
