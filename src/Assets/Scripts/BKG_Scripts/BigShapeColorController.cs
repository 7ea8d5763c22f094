/*
 * Colours the layered big-shape meshes through shared materials. SetNewBigShapeColors reads five
 * scheme colours into layerColors and the normal materials. SetMaterialsOnBigShape assigns a
 * normal, transition or flat background material to each child of a shape. Transitioning fades the
 * transition materials from the background gradient end colour toward the layer colours.
 * SetNewBigShapeColors has to run first, since the other two read layerColors.
 */
using UnityEngine;

public class BigShapeColorController : MonoBehaviour
{
    public static BigShapeColorController bigShapeColorController;

    public Material bkgMat;

    public Material[] normalMats = new Material[5];

    public Material[] transitionMats = new Material[5];

    /// <summary>
    /// Slots 0 to 4 match the material slots: 0 plain meshes, 1 Layer02, 2 Layer03, 3 Layer04, 4
    /// lines and end sprites.
    /// </summary>
    private Color[] layerColors = new Color[5];

    void Awake()
    {
        if (bigShapeColorController == null)
        {
            bigShapeColorController = this;
        }
        else 
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// lerp 0 gives the background colour, 1 the layer colour and 0.5 their midpoint. It edits
    /// shared Material assets, so every shape using transition materials changes at once.
    /// </summary>
    public void Transitioning(float lerp)
    {
        transitionMats[0].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, layerColors[0], lerp);
        transitionMats[1].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, layerColors[1], lerp);
        transitionMats[2].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, layerColors[2], lerp);
        transitionMats[3].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, layerColors[3], lerp);
        transitionMats[4].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, layerColors[4], lerp);
    }

    /// <summary>
    /// matType 3 flattens the shape to the background material and hides glows; 1 picks normal
    /// materials; any other value picks transition materials.
    /// </summary>
    public void SetMaterialsOnBigShape(GameObject bigShape, int matType)
    {
        MeshRenderer[] meshes = bigShape.GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < meshes.Length; i++)
        {
            if (matType == 3)
            {
                if (meshes[i].name.Contains("Glow"))
                {
                    meshes[i].GetComponent<tk2dSprite>().color = Color.clear;
                }
                else 
                {
                    meshes[i].material = bkgMat;
                }
            }
            else
            {
                // Names are tested in this order, so a mesh whose name contains both Layer02 and
                // Glow is treated as Layer02.
                if (meshes[i].name.Contains("Layer02"))
                {
                    meshes[i].material = (matType == 1) ? normalMats[1] : transitionMats[1];
                }
                else if (meshes[i].name.Contains("Layer03"))
                {
                    meshes[i].material = (matType == 1) ? normalMats[2] : transitionMats[2];
                }
                else if (meshes[i].name.Contains("Layer04"))
                {
                    meshes[i].material = (matType == 1) ? normalMats[3] : transitionMats[3];
                }
                else if (meshes[i].name.Contains("Glow"))
                {
                    meshes[i].GetComponent<tk2dSprite>().color = layerColors[2];
                    // The glow takes the slot-2 colour at 25% alpha instead of a material.
                    Helpers.SpriteAlpha(meshes[i].GetComponent<tk2dSprite>(), 0.25f);
                }
                else
                {
                    meshes[i].material = (matType == 1) ? normalMats[0] : transitionMats[0];
                }
            }
        }
        LineRenderer[] lines = bigShape.GetComponentsInChildren<LineRenderer>();
        // Lines and end sprites are paired by index, so a shape needs at least as many sprite
        // renderers as line renderers, found in matching order.
        SpriteRenderer[] endSprites = bigShape.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < lines.Length; i++)
        {
            if (matType == 3)
            {
                endSprites[i].material = bkgMat;
                lines[i].material = bkgMat;
            }
            else
            {
                endSprites[i].material = (matType == 1) ? normalMats[4] : transitionMats[4];
                lines[i].material = (matType == 1) ? normalMats[4] : transitionMats[4];
            }
        }
    }

    public void ResetRun()
    {
        for (int i = 0; i < 5; i++)
        {
            // get each layer from level
            var layer = Level.level.LevelBigShapes(i);
            for (int j = 0; j < layer.Count; j++)
            {
                // Layer 0 keeps its normal colours; layers 1 to 4 are drawn flat in the background
                // colour.
                SetMaterialsOnBigShape(layer[j], i == 0 ? 1 : 3);
            }
        }
    }

    public void SetNewBigShapeColors()
    {
        bkgMat.color = BkgBlurAndGradient.instance.GradientEndColor;

        layerColors[0] = ColorSchemes.colorSchemes.GetColor("islandLayer02", false);
        layerColors[1] = ColorSchemes.colorSchemes.GetColor("islandLayer04", false);
        layerColors[2] = ColorSchemes.colorSchemes.GetColor("islandLayer05", false);
        layerColors[3] = ColorSchemes.colorSchemes.GetColor("islandLayer03", false);
        layerColors[4] = ColorSchemes.colorSchemes.GetColor("islandLayer01", false);

        normalMats[0].color = layerColors[0];
        normalMats[1].color = layerColors[1];
        normalMats[2].color = layerColors[2];
        normalMats[3].color = layerColors[3];
        normalMats[4].color = layerColors[4];
    }
}
