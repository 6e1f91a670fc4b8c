/// <summary>
/// Pairs a lower and upper limit, each stored as text.
/// </summary>
public class LimitValue
{
    public string LowerVal { get; set; }
    public string UpperVal { get; set; }
}
