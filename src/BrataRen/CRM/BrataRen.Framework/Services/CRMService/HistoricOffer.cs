using System;

/// <summary>
/// The record of an offer already shown (or held out): how often, and when last, to decide if it may come back.
/// </summary>
public class HistoricOffer
{
    public HistoricOffer(string id)
    {
        Id = id;
    }

    public string Id { get; set; }
    public int showCounter { get; set; }
    public DateTime lastShown { get; set; }

    public void IncreaseShowCounter()
    {
        showCounter++;
        lastShown = DateTime.UtcNow;
    }

    // Again only while it has been shown fewer than maxShowCount times and the cooldown since the last showing is over.
    public bool CanShowAgain(int maxShowCount, TimeSpan cooldownAfterPrevious)
    {
        return showCounter < maxShowCount && DateTime.UtcNow - lastShown >= cooldownAfterPrevious;
    }
}
