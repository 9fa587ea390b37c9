using UnityEngine;

/// <summary>
/// The energy refill countdown beside the energy bar: when the appointment comes due it credits the energy earned since, and shows the time to the next one.
/// </summary>
public class Component_EnergyAppointment : MonoBehaviour
{
   public UILabel m_countdownLabel;

   void Update()
   {
      if ( Currencies.s_nextEnergyTime == null )
         return;

      if ( Currencies.s_nextEnergyTime.Done )
         Currencies.UpdateEnergyFromAppointment();

      RefreshLabel();
   }

   // The appointment was set by a cheat: show it now.
   public void Cheat_ApptChanged()
   {
      RefreshLabel();
   }

   private void RefreshLabel()
   {
      if ( m_countdownLabel == null || Currencies.s_nextEnergyTime == null )
         return;

      m_countdownLabel.text = Currencies.IsFull( CurrencyID.Energy ) ? string.Empty : Currencies.s_nextEnergyTime.GetDisplayStringOfCountdown( true, 2 );
   }
}
