/// <summary>
/// Declares three parameterless methods, Init, Behave and Stop, with no state of its own.
/// </summary>
public interface IActivity
{
    void Init();

    void Behave();

    void Stop();
}
