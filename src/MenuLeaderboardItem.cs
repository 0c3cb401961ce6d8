using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One leaderboard row; its object is activated when filled.
/// </summary>
public class MenuLeaderboardItem : MonoBehaviour {

    public Text Rank;
    public Text Name;
    public Text Score;

    public Color HighlightColor;

    public void SetData( int _rank, string _name, double _score, bool isHighLight = false )
    {
        Rank.text = _rank.ToString();
        Name.text = _name;
        Score.text = _score.ToString();

        gameObject.SetActive( true );

        if (isHighLight)
        {
            HighLight();
        }
    }

    void HighLight()
    {
        // A row that already has an Image (reused, or highlighted before) keeps it; a second
        // AddComponent<Image> on the same object would fail.
        Image initImage = GetComponent<Image>();
        if (initImage == null)
            initImage = gameObject.AddComponent<Image>();
        initImage.color = HighlightColor;
    }
}
