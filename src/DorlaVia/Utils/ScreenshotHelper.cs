/*
 * Captures the screen into a Texture2D, which can then be blurred through BlurHelper and wrapped
 * in a Sprite. ToTextureWidth does all the capturing. The Scale and plain variants only pick a
 * width, the Blurred variants pass the texture to BlurHelper.Blur, and the Sprite variants wrap
 * the result. Height follows the screen's aspect ratio, and a null texture, including the one from
 * an unknown CaptureMethod, passes through as a null result.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Utils
{
    public class ScreenshotHelper
    {
        /// <summary>
        /// Height is derived from the screen's aspect ratio and truncated. For example, on a
        /// 1920×1080 screen, width 200 gives scale 0.5625 and height 112.
        /// </summary>
        public static Texture2D ToTextureWidth(int width = 200, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            int height;

            // At full width the screen height is used as it is, so rounding cannot change it.
            if (width == Screen.width)
            {
                height = Screen.height;
            }
            else
            {
                float scale = (float)Screen.height / Screen.width;
                height = (int)(width * scale);
            }

            if (captureMethod == CaptureMethod.SimpleTex)
            {
                // Copies the bottom-left width × height rectangle of the active render target
                // without scaling, so a smaller width crops the image rather than shrinking it.
                Texture2D image = new Texture2D(width, height, TextureFormat.RGB24, false);
                image.ReadPixels(new Rect(0, 0, width, height), 0, 0);
                image.Apply();
                return image;
            }

            if (captureMethod == CaptureMethod.RenderToTex)
            {
                // Cameras render straight at the target size here, so the result is scaled, not
                // cropped. The 24 is the depth buffer bit count.
                RenderTexture renderTex = new RenderTexture(width, height, 24);
                Texture2D image = new Texture2D(width, height, TextureFormat.RGB24, false);

                // Every camera renders in list order into the same texture, so later cameras draw
                // over earlier ones. Each camera's own target is put back afterwards, so it goes
                // on drawing where it drew before.
                for (int i = 0; i < Camera.allCameras.Length; i++)
                {
                    Camera camera = Camera.allCameras[i];
                    RenderTexture targetTexture = camera.targetTexture;
                    camera.targetTexture = renderTex;
                    camera.Render();
                    camera.targetTexture = targetTexture;
                }

                // ReadPixels reads from RenderTexture.active, so it is pointed at the render
                // texture first and cleared afterwards.
                RenderTexture.active = renderTex;
                image.ReadPixels(new Rect(0, 0, width, height), 0, 0);
                image.Apply();

                RenderTexture.active = null;
                // The temporary render texture is destroyed, and the returned Texture2D belongs to
                // the caller.
                Object.Destroy(renderTex);

                return image;
            }

            // Any other CaptureMethod value yields null.
            return null;
        }

        public static Texture2D ToTextureScale(float widthScale = 1f, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            // A scale of exactly 1 takes the full-width path, so the height equals Screen.height.
            // Otherwise the width is truncated, so 0.5 on a 1920-wide screen gives 960 and height
            // 540.
            if (widthScale == 1)
            {
                return ToTextureWidth(Screen.width, captureMethod);
            }

            return ToTextureWidth((int)(Screen.width * widthScale), captureMethod);
        }

        public static Texture2D ToTexture(CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            return ToTextureWidth(Screen.width, captureMethod);
        }


        /// <summary>
        /// Blur radius and iterations go straight to BlurHelper.Blur.
        /// </summary>
        public static Texture2D BlurredToTextureWidth(int width = 200, int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            // The texture returned by BlurHelper.Blur replaces the captured one, and a null
            // capture is returned as it is.
            Texture2D tex = ToTextureWidth(width, captureMethod);

            if (tex != null)
            {
                tex = BlurHelper.Blur(tex, blurRadius, blurIterations, true);
            }

            return tex;
        }

        public static Texture2D BlurredToTextureScale(float widthScale = 1f, int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D tex = ToTextureScale(widthScale, captureMethod);

            if (tex != null)
            {
                tex = BlurHelper.Blur(tex, blurRadius, blurIterations, true);
            }

            return tex;
        }

        public static Texture2D BlurredToTexture(int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D tex = ToTexture(captureMethod);

            if (tex != null)
            {
                tex = BlurHelper.Blur(tex, blurRadius, blurIterations, true);
            }

            return tex;
        }


        public static Sprite BlurredToSpriteWidth(int width = 200, int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D tex = BlurredToTextureWidth(width, blurRadius , blurIterations, captureMethod);

            if (tex != null)
            {
                // The sprite spans the whole texture, with its pivot in the centre and one pixel
                // per world unit.
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f), 1f);
            }

            return null;
        }

        public static Sprite BlurredToSpriteScale(float widthScale = 1f, int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D tex = BlurredToTextureScale(widthScale, blurRadius, blurIterations, captureMethod);

            if (tex != null)
            {
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f), 1f);
            }

            return null;
        }

        public static Sprite BlurredToSprite(int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D tex = BlurredToTexture(blurRadius, blurIterations, captureMethod);

            if (tex != null)
            {
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f), 1f);
            }

            return null;
        }


        /// <summary>
        /// Unblurred sprite variants use the same capture and the same Sprite.Create settings as
        /// the blurred ones.
        /// </summary>
        public static Sprite ToSpriteWidth(int width = 200, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D tex = ToTextureWidth(width, captureMethod);

            if (tex != null)
            {
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f), 1f);
            }

            return null;
        }

        public static Sprite ToSpriteScale(float widthScale = 1f, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D tex = ToTextureScale(widthScale, captureMethod);

            if (tex != null)
            {
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f), 1f);
            }

            return null;
        }

        public static Sprite ToSprite(CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D tex = ToTexture(captureMethod);

            if (tex != null)
            {
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f), 1f);
            }

            return null;
        }
    }
}
