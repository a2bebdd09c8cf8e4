// Stand-in for TextMesh Pro: a label that keeps its text.
namespace TMPro;

public class TextMeshProUGUI
{
    public string text;
}
