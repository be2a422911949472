// Stand-in for NGUI's UILabel: keeps its text (and, as a widget, its colour); draws nothing.
public class UILabel : UIWidget
{
    public string text = "";
}
