/*
 * Captures part of the rendered screen into a new Texture2D. Both copy methods are coroutines, so
 * they must be started with StartCoroutine. Each waits for the end of the frame, so rendering is
 * complete before ReadPixels, then hands the texture to a callback, a mesh's shared material or
 * the static OnPixelsCopied event. GetWorldGameObjectRect turns an object's renderer bounds into
 * the screen rectangle to pass as portion.
 */
using System;
using System.Collections;

using UnityEngine;

namespace ValnoNor.Utils
{
    public class ScreenGrab
    {
        public static event Action<Texture2D> OnPixelsCopied;

        public static IEnumerator CopyPixelsFromScreen(Action<Texture2D> callbackHandler, Rect portion, int destinationX = 0, int destinationY = 0, TextureFormat textureFormat = TextureFormat.RGB24)
        {
            yield return new WaitForEndOfFrame();
            
            // The size is truncated to whole pixels, and each call allocates a new texture that
            // the receiver then holds.
            var tex = new Texture2D((int)portion.width, (int)portion.height, textureFormat, false);
            tex.ReadPixels(portion, destinationX, destinationY, false);
            tex.Apply();
            
            callbackHandler(tex);
        }
        
        public static IEnumerator CopyPixelsIntoMesh(Rect portion, GameObject destinationMesh = null, int destinationX = 0, int destinationY = 0, TextureFormat textureFormat = TextureFormat.RGB24, bool callback = false)
        {
            yield return new WaitForEndOfFrame();
            
            var tex = new Texture2D((int)portion.width, (int)portion.height, textureFormat, false);
            tex.ReadPixels(portion, destinationX, destinationY, false);
            tex.Apply();
            
            if(destinationMesh != null)
            {
                if(destinationMesh.renderer == null)
                    throw new NullReferenceException("ScreenGrab.CopyPixelsIntoMesh() :: Error - No renderer found on destinationMesh");
                
                // sharedMaterial changes the material for every renderer using it, not just this
                // one.
                destinationMesh.renderer.sharedMaterial.mainTexture = tex;
            }
            
            // The event fires whether or not a mesh was given.
            if(OnPixelsCopied != null)
                OnPixelsCopied(tex);
        }
        
        public static Rect GetWorldGameObjectRect(GameObject g, tk2dCamera cam = null)
        {   
            if(g.renderer == null)
                throw new NullReferenceException("ScreenGrab.GetWorldGameObjectRect() :: Error - No renderer found on GameObject");
            
            var bounds = g.renderer.bounds;
            var extents = bounds.extents;

            if(cam == null)
                cam = tk2dCamera.Instance;
            
            var posScreen = cam.camera.WorldToScreenPoint(g.transform.position);
            
            // Get aspect ratios
            var currentResX = (float)Screen.width / (float)cam.nativeResolutionWidth;
            var currentResY = (float)Screen.height / (float)cam.nativeResolutionHeight;
            
            // Example: bounds 2 units wide, ZoomFactor 1, and a 2048-pixel screen against 1024
            // native gives width 4. The rect is centred on the transform position, not the bounds
            // centre.
            var w = extents.x * 2 * cam.ZoomFactor * currentResX;
            var h = extents.y * 2 * cam.ZoomFactor * currentResY;
                
            var x = (float)(posScreen.x - (w*0.5));
            var y = (float)(posScreen.y - (h*0.5));
         
            return new Rect(x, y, w, h);
        }
        
    }
}
