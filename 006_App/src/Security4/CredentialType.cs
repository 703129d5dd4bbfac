namespace Security4
{
    internal enum CredentialType
    {
        OK,
        Failed
    }
}
