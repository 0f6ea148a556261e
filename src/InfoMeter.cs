/*
 * Shows an entity's name, its level and HP and MP bars, scaling each fill on X by current over
 * maximum.
 */
using TMPro;
using UnityEngine;

public class InfoMeter : MonoBehaviour
{
    public TextMeshPro NameText;
    public TextMeshPro LevelText;
    public GameObject HpFill;
    public GameObject MpFill;

    public void UpdateInfo(Entity e)
    {
        if (e.Stat.LVL > 0)
        {
            LevelText.text = e.Stat.LVL.ToString();
        }
        NameText.text = e.Name;


        float hp = 1f;
        // A zero maximum shows a full bar instead of dividing by zero; HP 5 of 20 gives a scale of
        // 0.25.
        if (e.Stat.HP != 0) { hp = (float)e.HP / e.Stat.HP; }
        
        float mp = 1f;
        if (e.Stat.MP != 0) { mp = (float)e.MP / e.Stat.MP; }

        HpFill.transform.localScale = new Vector3(hp, 1, 1);
        MpFill.transform.localScale = new Vector3(mp, 1, 1);
    }
}
