namespace QuaviTix.Settings.Validation
{
    /// <summary>
    /// An attribute on a setting member that supplies the validator its values must pass.
    /// </summary>
    public interface IValidationAttribute
    {
        ValidatorBase GetValidator();
    }
}
