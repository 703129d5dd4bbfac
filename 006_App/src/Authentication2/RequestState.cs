using ClientModels;
using Security4;

namespace Authentication2
{
    /// <summary>How a sign-in ended, with what it handed back.</summary>
    internal class RequestState
    {
        public readonly CredentialType Type;
        public readonly ClientInfo Info;

        public RequestState(CredentialType type, ClientInfo info)
        {
            Type = type;
            Info = info;
        }
    }
}
