/*
 * Shades each floor tile by its light level. On Awake it finds the tiles by name and gives each
 * one a material with emission enabled. UpdateEmissionColor then maps the matching entry of
 * lightIntensities to one of six greys. Awake runs before any Start, so the tiles exist by the
 * time LightCalcurater first calls in.
 */
using UnityEngine;

public class LightUpGround : MonoBehaviour
{

    [SerializeField] private Material[] materials = new Material[5];
    private StageInfo stage;
    private LightCalcurater LightCalc;

    private MeshRenderer[,] grounds;

    private readonly Color COLOR_0 = new Color(0, 0, 0, 1);
    private readonly Color COLOR_1 = new Color(0.1f, 0.1f, 0.1f, 1);
    private readonly Color COLOR_2 = new Color(0.3f, 0.3f, 0.3f, 1);
    private readonly Color COLOR_3 = new Color(0.4f, 0.4f, 0.4f, 1);
    private readonly Color COLOR_4 = new Color(0.6f, 0.6f, 0.6f, 1);
    private readonly Color COLOR_5 = new Color(1f, 1f, 1f, 1);

    private Color tmpColor;

    void Awake()
    {
        stage = GameObject.Find("GameManagers").GetComponent<StageInfo>();
        LightCalc = GameObject.Find("LightCalcurater").GetComponent<LightCalcurater>();

        grounds = new MeshRenderer[stage.size.x, stage.size.y];
        // Groundの取得
        for (int i = 0; i < stage.size.x; i++) {
            for (int j = 0; j < stage.size.y; j++) {
                // Tiles must be direct children named like "Ground2-3" for x 2 and y 3.
                grounds[i,j] = transform.Find($"Ground{i}-{j}").gameObject.GetComponent<MeshRenderer>();
                grounds[i,j].material = materials[0];
                // Reading renderer.material gives this tile its own instance, so emission colours
                // set later affect only this tile.
                grounds[i, j].material.EnableKeyword("_EMISSION");
            }
        }
    }

    public void UpdateEmissionColor() {
        for (int i = 0; i < stage.size.x; i++) {
            for (int j = 0; j < stage.size.y; j++) {
                // Levels 0 to 5 run from black to white; 3 gives 0.4 grey, and any other value
                // shows black.
                tmpColor = LightCalc.lightIntensities[i, j] switch {
                    0 => COLOR_0,
                    1 => COLOR_1,
                    2 => COLOR_2,
                    3 => COLOR_3,
                    4 => COLOR_4,
                    5 => COLOR_5,
                    _ => COLOR_0
                };

                grounds[i, j].material.SetColor("_EmissionColor", tmpColor);
            }
        }
    }
}
