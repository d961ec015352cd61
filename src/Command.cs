/// <summary>
/// Abstract command pairing Execute with an UnExecute counterpart for subclasses.
/// </summary>
public abstract class Command {
    public abstract void Execute();

    public abstract void UnExecute();
}
