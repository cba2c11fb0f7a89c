/*
 * Skins a ball's renderer: Apply swaps the mesh and material, replaces attached child objects, and
 * recolours the death particle and the trail from the TrailColor gradient. Static fields shared by
 * every skin asset keep the first renderer's base mesh, a copy of its base material, the trail
 * object and a copy of the trail material. A later skin without its own mesh or material restores
 * these. InitStatic has to run before any other step, and Apply calls it first. Because the cache
 * is static, all skins act on one ball setup at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

[CreateAssetMenu(fileName = "Skin", menuName = "Rush/Skin", order = 1)]
public class BallzSkinData : SkinData
{
    public Texture2D Texture;
    public Gradient TrailColor;
    public SkinRarity Rarity;

    public bool UseTrail = true;
    public bool Rotate = true;
    
    public GameObject[] Attachments;
    public Material Material;
    public Mesh Mesh;

    /// <summary>
    /// Ramp textures built from TrailColor, keyed by skin asset. GetGradientTexture builds them,
    /// and Apply adds them here.
    /// </summary>
    static Dictionary<BallzSkinData, Texture2D> s_Gradients;
    static GameObject s_TrailObject;
    static Material s_TrailMaterial;
    static Mesh s_BaseMesh;
    static bool s_ChangedMesh;
    static Material s_BaseMaterial;
    static bool s_ChangedMaterial;
    static GameObject[] s_Attachments;
    static ParticleSystem s_DeathParticle;
    static int s_RampPropertyID = -1;

    /// <summary>
    /// Fills each static cache only while it is still null or unset, so the first renderer passed
    /// in defines the base mesh, base material, death particle and trail.
    /// </summary>
    void InitStatic(Renderer renderer)
    {
        if (s_Gradients == null)
        {
            s_Gradients = new Dictionary<BallzSkinData, Texture2D>();
        }

        if (s_BaseMesh == null)
        {
            s_BaseMesh = renderer.GetComponent<MeshFilter>().sharedMesh;
        }

        if (s_BaseMaterial == null)
        {
            s_BaseMaterial = new Material(renderer.sharedMaterial);
        }

        if (s_DeathParticle == null)
        {
            s_DeathParticle = renderer.transform.parent.GetComponentInChildren<ParticleSystem>(true);
        }

        var trail = renderer.transform.parent.GetComponentInChildren<TrailRenderer>();
        // When there is no trail under the parent, this call does not set up the trail material
        // copy or the ramp property ID.
        if (trail == null)
            return;

        if (s_TrailObject == null)
        {
            s_TrailObject = trail.gameObject;
        }

        if (s_TrailMaterial == null)
        {
            s_TrailMaterial = new Material(trail.sharedMaterial);
            // The trail then renders with the copy, so ramp changes affect the copy and not the
            // shared asset material.
            trail.material = s_TrailMaterial;
        }

        if (s_RampPropertyID < 0)
        {
            s_RampPropertyID = Shader.PropertyToID("_Ramp");
        }
    }

    static Texture2D GetGradientTexture(BallzSkinData skin)
    {
        Texture2D texture;
        if (s_Gradients.ContainsKey(skin))
        {
            texture = s_Gradients[skin];
        }
        else
        {
            // Two rows of 256 texels. Column i samples the gradient at i/256, so column 128 holds
            // the colour at 0.5 and the last column samples 255/256, not 1.
            texture = new Texture2D(256, 2, TextureFormat.RGBAHalf, false, false) { filterMode = FilterMode.Bilinear };
            for (int i = 0; i < 256; i++)
            {
                Color color = skin.TrailColor.Evaluate(i / 256.0f);
                for (int j = 0; j < 2; j++)
                {
                    texture.SetPixel(i, j, color);
                }
            }

            // Uploads the SetPixel writes to the GPU; without this call the texture keeps its
            // initial contents.
            texture.Apply();
        }

        return texture;
    }

    public override void Apply(Renderer renderer)
    {
        InitStatic(renderer);

        if (Mesh != null)
        {
            renderer.GetComponent<MeshFilter>().mesh = Mesh;
            // The flag lets a later skin with no Mesh restore the cached base mesh. If no skin
            // swapped the mesh, it is left alone.
            s_ChangedMesh = true;
        }
        else if(s_ChangedMesh)
        {
            renderer.GetComponent<MeshFilter>().mesh = s_BaseMesh;
            s_ChangedMesh = false;
        }


        if (Material != null)
        {
            if (Texture != null)
            {
                // Writes into the skin's own Material asset, so every renderer using that asset
                // shows this Texture.
                Material.mainTexture = Texture;
            }
            renderer.material = Material;
            s_ChangedMaterial = true;
        }
        else if (s_ChangedMaterial)
        {
            // The base material copy takes this skin's Texture even when it is null, which
            // replaces the previous skin's texture.
            s_BaseMaterial.mainTexture = Texture;
            renderer.material = s_BaseMaterial;
            s_ChangedMaterial = false;
        }
        else
        {
            s_BaseMaterial.mainTexture = Texture;
            renderer.material = s_BaseMaterial;
        }

        // Destroys the attachments spawned by the previous Apply before this skin's are spawned,
        // so only one skin's attachments exist at a time.
        if (s_Attachments != null)
        {
            for (int i = 0; i < s_Attachments.Length; ++i)
            {
                Object.DestroyImmediate(s_Attachments[i]);
            }

            s_Attachments = null;
        }

        if (Attachments != null && Attachments.Length > 0)
        {
            var instances = new GameObject[Attachments.Length];
            for (int i = 0; i < Attachments.Length; i++)
            {
                var inst = Object.Instantiate(Attachments[i], renderer.transform, false);
                // Instantiate with false keeps the prefab's local values, so the position is reset
                // to the renderer's origin here.
                inst.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                instances[i] = inst;
            }

            s_Attachments = instances;
        }

        ApplyToDeathParticle(s_DeathParticle);
        if (s_TrailObject == null)
            return;

        if (!UseTrail)
        {
            s_TrailObject.SetActive(false);
            return;
        }

        Texture2D ramp = GetGradientTexture(this);

        s_TrailObject.SetActive(true);

        // Stores the ramp so the next Apply with this skin reuses it instead of building a new
        // texture.
        s_Gradients[this] = ramp;
        s_TrailMaterial.SetTexture(s_RampPropertyID, ramp);

        TrailRenderer trail = renderer.transform.parent.GetComponentInChildren<TrailRenderer>();
        trail.material.SetTexture(s_RampPropertyID, ramp);
    }

    public void ApplyToDeathParticle(ParticleSystem particle)
    {
        var colorOverLifeTime = particle.colorOverLifetime;
        // The particle's colour over lifetime follows the same gradient as the trail.
        colorOverLifeTime.color = TrailColor;
    }

}
