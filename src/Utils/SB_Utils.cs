/*
 * Static helpers for config XML lookups, tag searches down a transform hierarchy, easing and 2D
 * angle maths, string and URL conversion, a quad mesh and store link rewriting.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

namespace ValnoNor.Utils
{
    public class SB_Utils
    {
        public static string GetNodeValueFromConfigXML(string nodePath, string attributeId, string attributeName = "id")
        {
            string notFound = "x";
            if (SB_Globals.CONFIG_XML == null)
            {
                return notFound;
            }
            XmlNode node = SB_Globals.CONFIG_XML.GetNode(nodePath + "[@" + attributeName + "='" + attributeId + "']");
            if (node != null)
            {
                return node.InnerText;
            }
            return notFound;
        }

        /// <summary>
        /// The parent itself is not tested; each child is checked before its own descendants, so
        /// results come out in depth-first order.
        /// </summary>
        public static List<GameObject> GetChildrenWithTagType(GameObject parentObject, string tagType, bool recursive = false)
        {
            List<GameObject> childList = new List<GameObject>();
            foreach (Transform child in parentObject.transform)
            {
                if (child.tag == tagType)
                {
                    childList.Add(child.gameObject);
                }
                if (child.childCount > 0 && recursive)
                {
                    childList.AddRange(GetChildrenWithTagType(child.gameObject, tagType, true));
                }
            }
            return childList;
        }

        /// <summary>
        /// Quadratic ease in over the first half and ease out over the second. Example with start
        /// 0, change 10, duration 2: time 0.5 gives 1.25, time 1 gives 5, time 2 gives 10.
        /// </summary>
        public static float EaseInOut(float curTime, float startVal, float changeVal, float duration)
        {
            curTime /= duration / 2f;
            if (curTime < 1f)
            {
                return changeVal / 2f * curTime * curTime + startVal;
            }
            curTime -= 1f;
            return -changeVal / 2f * (curTime * (curTime - 2f) - 1f) + startVal;
        }

        public static float GetDistance(Vector2 vec1, Vector2 vec2)
        {
            float dx = vec1.x - vec2.x;
            float dy = vec1.y - vec2.y;
            return Mathf.Sqrt(dx * dx + dy * dy);
        }

        public static float GetAngle(Vector2 start, Vector2 end)
        {
            float dx = end.x - start.x;
            float dy = end.y - start.y;
            // Degrees counter-clockwise from the positive x axis, in -180 to 180; (0,0) to (0,1)
            // gives 90.
            return (float)(System.Math.Atan2(dy, dx) * 180.0 / System.Math.PI);
        }

        public static float GetRadians(Vector2 start, Vector2 end)
        {
            float dx = end.x - start.x;
            float dy = end.y - start.y;
            return (float)System.Math.Atan2(dy, dx);
        }

        /// <summary>
        /// The angle is in degrees, like GetAngle's result; speed 2 at 90 gives about (0, 2, 0).
        /// </summary>
        public static Vector3 GetXY(float speed, float angle)
        {
            float x = (float)(speed * System.Math.Cos(angle * System.Math.PI / 180.0));
            float y = (float)(speed * System.Math.Sin(angle * System.Math.PI / 180.0));
            return new Vector3(x, y, 0f);
        }

        /// <summary>
        /// Returns one uniform scale that fits originalSize inside newSize. Example: 200x100 into
        /// 100x100 has newAspect 1, and 200 &gt; 100, so width limits and both axes get 0.5.
        /// </summary>
        public static Vector2 Resize(Vector2 originalSize, Vector2 newSize)
        {
            Vector2 scale = new Vector2(1f, 1f);
            float width = originalSize.x;
            float height = originalSize.y;
            float newWidth = newSize.x;
            float newHeight = newSize.y;
            float newAspect = newHeight / newWidth;
            if (width > height / newAspect)
            {
                scale.x = (scale.y = newWidth / width);
                return scale;
            }
            scale.x = (scale.y = newHeight / height);
            return scale;
        }

        public static byte[] StringToByteArray(string str)
        {
            // Copies the raw UTF-16 code units, two bytes per char, so "abc" becomes 6 bytes;
            // ByteArrayToString turns such arrays back into the same text.
            byte[] bytes = new byte[str.Length * 2];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string ByteArrayToString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length / 2];
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        public static string EscapeString(string str, string charToFind = "+", string charToReplace = "%20")
        {
            // EscapeURL writes spaces as "+", so by default each becomes %20.
            return WWW.EscapeURL(str).Replace(charToFind, charToReplace);
        }

        /// <summary>
        /// A quad spanning -1 to 1 on x and y in the z=0 plane, with UVs mapping its corners onto
        /// the full texture and two triangles sharing vertices 1 and 2.
        /// </summary>
        public static Mesh CreateMesh()
        {
            Mesh mesh = new Mesh();
            Vector3[] vertices = new Vector3[]
            {
                new Vector3(1f, 1f, 0f),
                new Vector3(1f, -1f, 0f),
                new Vector3(-1f, 1f, 0f),
                new Vector3(-1f, -1f, 0f)
            };
            Vector2[] uv = new Vector2[]
            {
                new Vector2(1f, 1f),
                new Vector2(1f, 0f),
                new Vector2(0f, 1f),
                new Vector2(0f, 0f)
            };
            int[] triangles = new int[]
            {
                0,
                1,
                2,
                2,
                1,
                3
            };
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            return mesh;
        }

        public static string ParseAmazonStoreLink(string url)
        {
            string result = url;
            // On devices whose model name does not contain the store name, a link holding the
            // app-scheme prefix is rewritten into the web form, keeping its query. Otherwise, or
            // when the prefix is absent, the url comes back unchanged.
            if (SystemInfo.deviceModel.ToLower().IndexOf("amazon") == -1)
            {
                string prefix = "amzn://apps/android?";
                int index = url.ToLower().IndexOf(prefix);
                if (index > -1)
                {
                    string query = url.Substring(prefix.Length);
                    result = "http://www.amazon.com/gp/mas/dl/android?" + query;
                }
            }
            return result;
        }
    }
}
