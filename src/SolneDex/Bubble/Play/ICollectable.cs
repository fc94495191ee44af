namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Something a bubble collector (bucket) can collect when it falls in.
    /// </summary>
    public interface ICollectable
    {
        void OnCollected();
    }
}
