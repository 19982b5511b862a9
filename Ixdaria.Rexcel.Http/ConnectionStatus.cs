namespace Ixdaria.Rexcel.Http
{
    public class ConnectionStatus
    {
        public bool Success { get; set; }
        public ErrorType Error { get; set; }

        public enum ErrorType
        {
            None,
            Authentication,
            Network,
            Other
        }

        public override string ToString()
        {
            return $"{nameof(Success)}: {Success}, {nameof(Error)}: {Error}";
        }
    }
}
