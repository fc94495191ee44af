using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Draws the ShooterIndicator's aim line (its keyPoint path) while the player aims.
    /// </summary>
    public interface IShooterIndicatorDrawer
    {
        void StartDraw();

        void StopDraw();

        void OnRefresh(ShooterIndicator indicator);

        void SetColor(Color color);
    }
}
