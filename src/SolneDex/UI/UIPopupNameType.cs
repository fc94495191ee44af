namespace SolneDex.UI
{
    /// <summary>
    /// The popups UIManager knows by name; the value indexes its 21-slot popup list.
    /// </summary>
    public enum UIPopupNameType
    {
        Other,
        StartGame,
        FacebookLogin,
        UnlockItem,
        Paused,
        BuyBooster,
        FreeVideoSupplement,
        HaveFun,
        HintAwardCoin,
        Lose,
        RateSupplement,
        TaskHint,
        Toturial3,
        Toturial4,
        Toturial5,
        Toturial6,
        Toturial7,
        Win,
    }
}
