// Markers for settings stored as one serialized object (system-wide or per user).
namespace WelraTro.Configuration
{
    public interface IComplexSetting
    {
    }

    public interface IComplexUserSetting
    {
    }
}
