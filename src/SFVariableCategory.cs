/// <summary>
/// Names a category with start and count integers for variables and actions.
/// </summary>
public class SFVariableCategory {
    public string Name = null;
    public int VarStart = 0;
    public int VarCount = 0;

    public int ActionStart = 0;
    public int ActionCount = 0;
}
