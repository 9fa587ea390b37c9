using UnityEngine;

/// <summary>
/// A HUD currency bar: the currency's icon (where collected currency flies to) and its amount.
/// </summary>
public class Component_CurrencyBar : MonoBehaviour
{
   public CurrencyID m_currency;
   public UISprite m_iconSprite;
   public UILabel m_amountLabel;

   private int m_shownAmount = -1;

   void Update()
   {
      if ( m_amountLabel == null || !Currencies.CurrencyAmounts.ContainsKey( m_currency ) )
         return;

      int amount = Currencies.CurrencyAmounts[m_currency];
      if ( amount != m_shownAmount )
      {
         m_shownAmount = amount;
         m_amountLabel.text = string.Format( "{0:n0}", amount );
      }
   }
}
