namespace Fgar6dvrj6KLSgY3syc
{
    internal class ChangeEventArgs : System.EventArgs
    {
    }
}
