/*
 * Choice between a current-user scope and a local-machine scope.
 */
namespace QuabeLix.LiveUpdate.Enums
{
    public enum StoredRegType
    {
        CurrentUser,
        LocalMachine
    }
}
