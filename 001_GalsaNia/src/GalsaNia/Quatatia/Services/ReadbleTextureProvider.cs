/*
 * Tests whether a ray hits an opaque pixel of a sprite: the ray is intersected with the sprite's
 * plane, the hit is moved into sprite-local space and turned into texture pixel coordinates, and
 * that pixel's alpha is read from a CPU-readable copy of the sprite's texture. Copies are cached
 * by width and height, one per size, so textures of the same size share one copy and each switch
 * between them reads the texture again through the GPU.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Services
{
    public static class ReadableTextureProvider
    {
        private static Dictionary<int, Dictionary<int, ReadableTextureContainer>> _readableSpriteTextures =
            new Dictionary<int, Dictionary<int, ReadableTextureContainer>>();

        public static bool IntersectsSprite(Ray ray, SpriteRenderer SpriteRenderer, Transform transform)
        {
            if (SpriteRenderer == null || SpriteRenderer.sprite == null) return false;

            var sprite = SpriteRenderer.sprite;

            // Tightly packed sprites are refused with an error log and counted as a miss.
            if (sprite.packed && sprite.packingMode == SpritePackingMode.Tight)
            {
                Debug.LogError("SpritePackingMode.Tight atlas packing is not supported!");
                return false;
            }

            var plane = new Plane(transform.forward, transform.position);

            float hitDist;
            // Fails when the ray runs parallel to the plane or the plane lies behind the ray's
            // origin.
            if (!plane.Raycast(ray, out hitDist))
            {
                // This Ray doesn't even intersect the sprite's plane...
                return false;
            }

            //get local point on intersection for the ray on the plane where the spirte is located
            var localPoint3 =
                SpriteRenderer.worldToLocalMatrix.MultiplyPoint3x4(ray.origin + ray.direction*hitDist);

            Debug.DrawLine(localPoint3, new Vector3(localPoint3.x + 1, localPoint3.y, localPoint3.z), Color.magenta);
            
            //get the rect in the sprite sheet where the sprite is located
            var sr = sprite.textureRect;

            var ppu = sprite.pixelsPerUnit;

            //shift by pivot of sprite, so that images on center can get -x/-y intersection
            var x = (int) (sprite.rect.x + (sprite.pivot.x + localPoint3.x*ppu));
            var y = (int)(sprite.rect.y + (sprite.pivot.y + localPoint3.y * ppu));
            

            //get texture that is readable
            var tex = GetReadableTexture(SpriteRenderer.sprite.texture);

            //are we still inside its rect?
            if (x < 0 || x < sr.x || x >= sr.xMax || x >= tex.width)
            {
                return false;
            }
            if (y < 0 || y < sr.y || y >= sr.yMax || y >= tex.height)
            {
                return false;
            }


            // Coordinates are absolute in the full texture, which the readable copy matches in
            // size; alpha of 0.5 or more counts as a hit.
            var something = tex.GetPixel(x, y);

            return something.a >= 0.5f;
        }

        private static Texture2D GetReadableTexture(Texture2D unreadableTexture)
        {
            var width = unreadableTexture.width;
            var height = unreadableTexture.height;

            // Keyed by width, then height; each new size allocates a copy that is never removed
            // here.
            if (!_readableSpriteTextures.ContainsKey(width))
            {
                _readableSpriteTextures.Add(width, new Dictionary<int, ReadableTextureContainer>());
            }
            if (!_readableSpriteTextures[width].ContainsKey(height))
            {
                _readableSpriteTextures[width].Add(height, new ReadableTextureContainer(width, height));
            }

            var container = _readableSpriteTextures[width][height];

            if (container.Source != unreadableTexture)
            {
                // oh oh, the storge texture is used for another image, replace it
                ReadTexture(unreadableTexture, container);
            }

            return container.Readable;
        }

        private static void ReadTexture(Texture2D unreadableTexture, ReadableTextureContainer container)
        {
            // Temporary 32-bit render target of the source's size, with no depth buffer and linear
            // read/write so the blit applies no sRGB conversion.
            RenderTexture tmp = RenderTexture.GetTemporary(
                unreadableTexture.width,
                unreadableTexture.height,
                0,
                RenderTextureFormat.ARGB32,
                RenderTextureReadWrite.Linear);

            // Blit the pixels on texture to the RenderTexture
            Graphics.Blit(unreadableTexture, tmp);
            // ReadPixels reads from the active target, so the previous one is restored afterwards.
            RenderTexture previous = RenderTexture.active;

            RenderTexture.active = tmp;
            // No Apply follows: GetPixel reads the CPU-side pixels that ReadPixels fills.
            container.Readable.ReadPixels(new Rect(0, 0, tmp.width, tmp.height), 0, 0, false);
            container.Source = unreadableTexture;
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(tmp);
        }
    }

    /// <summary>
    /// Pairs a readable texture, made once per size without mipmaps, with the source it was last
    /// filled from; Source starts null, so the first lookup always reads.
    /// </summary>
    class ReadableTextureContainer
    {
        public ReadableTextureContainer(int width, int height)
        {
            Readable = new Texture2D(width, height, TextureFormat.ARGB32, false);
        }
        public Texture2D Readable { get; private set; }

        public Texture2D Source { get; set; }
    }
}
