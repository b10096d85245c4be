namespace SharedCode.UI.Scene.LoginAccount
{
    /// <summary>
    /// Data store of the sign-in scene. It carries no values of its own: the presenter only casts
    /// it to the business logic, because the interactor serves as both.
    /// </summary>
    public interface LoginAccountDataStore
    {
    }
}
