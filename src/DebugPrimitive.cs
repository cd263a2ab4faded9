/*
 * Collects debug lines sent through static calls into one root GameObject named DebugPrimitive,
 * which is created on demand, and builds a line-topology mesh from them each frame in LateUpdate.
 * Each call appends vertices and colours, plus one index array that becomes its own submesh; the
 * running index offset keeps each array pointing at its own vertices. The buffers are emptied
 * after each draw, so shapes must be sent again every frame. After more than five seconds with
 * nothing sent, the object destroys itself, and the next call creates it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugPrimitive : MonoBehaviour {
    private List<Vector3>     vertices;
    private List<Color32>     vcolors;
    private List<int[]>       indices;
    private Material          material;
    private Mesh              mesh;
    /// <summary>
    /// Number of vertices added since the last draw; it is the base offset for the next shape's
    /// indices and is reset to 0 in LateUpdate.
    /// </summary>
    private int               index;
    /// <summary>
    /// Seconds summed over frames in which nothing was sent; it is reset whenever a frame draws.
    /// </summary>
    private float             emptyTime;

    public static void Line( Vector3 pos1, Vector3 pos2, Color32 col ) {
        DebugPrimitive script = getDebugPrimitive();
        script.vertices.Add(pos1);
        script.vertices.Add(pos2);
        script.vcolors.Add(col);
        script.vcolors.Add(col);
        // Each index pair forms one segment; for example, with index 6 this line joins vertices 6
        // and 7.
        script.indices.Add(new int[]{script.index,script.index+1});
        script.index += 2;
    }

    public static void Rect( Vector3 pos1, Vector3 pos2, Color32 col ) {
        DebugPrimitive script = getDebugPrimitive();
        script.vertices.Add(pos1);
        // The corners are stored as pos1, (pos1.x,pos2.y), (pos2.x,pos1.y) and pos2, and each one
        // takes its z from the point whose y it uses.
        script.vertices.Add(new Vector3(pos1.x,pos2.y,pos2.z));
        script.vertices.Add(new Vector3(pos2.x,pos1.y,pos1.z));
        script.vertices.Add(pos2);
        script.vcolors.Add(col);
        script.vcolors.Add(col);
        script.vcolors.Add(col);
        script.vcolors.Add(col);
        // The eight indices make four segments that walk the outline 0→1→3→2→0 from the base; with
        // index 4 the array is {4,5,5,7,7,6,6,4}.
        script.indices.Add(new int[]{script.index,script.index+1,script.index+1,script.index+3,script.index+3,script.index+2,script.index+2,script.index});
        script.index += 4;
    }

    public static void Rect( Rect rect, float z, Color32 col ) {
        DebugPrimitive script = getDebugPrimitive();
        // Uses the same corner order as the other overload, taken from the Rect, with every vertex
        // at depth z.
        script.vertices.Add(new Vector3(rect.x,rect.y,z));
        script.vertices.Add(new Vector3(rect.x,rect.y+rect.height,z));
        script.vertices.Add(new Vector3(rect.x+rect.width,rect.y,z));
        script.vertices.Add(new Vector3(rect.x+rect.width,rect.y+rect.height,z));
        script.vcolors.Add(col);
        script.vcolors.Add(col);
        script.vcolors.Add(col);
        script.vcolors.Add(col);
        script.indices.Add(new int[]{script.index,script.index+1,script.index+1,script.index+3,script.index+3,script.index+2,script.index+2,script.index});
        script.index += 4;
    }

    public static void CrossHair( Vector3 pos1, Color32 col, float r=20 ) {
        DebugPrimitive script = getDebugPrimitive();
        // Builds two crossing segments, each of length 2r centred on pos1; with the default r of
        // 20, each arm spans 40 units.
        Vector3 cy = new Vector3(0,r,0);
        Vector3 cx = new Vector3(r,0,0);
        script.vertices.Add(pos1-cy);
        script.vertices.Add(pos1+cy);
        script.vertices.Add(pos1-cx);
        script.vertices.Add(pos1+cx);
        script.vcolors.Add(col);
        script.vcolors.Add(col);
        script.vcolors.Add(col);
        script.vcolors.Add(col);
        script.indices.Add(new int[]{script.index,script.index+1,script.index+2,script.index+3});
        script.index += 4;
    }

    public void LateUpdate() {
        List<Material>    materials = new List<Material>();
        int               subMeshCount = vertices.Count;
        // Clearing first removes last frame's lines, so a frame with no submissions draws nothing.
        mesh.Clear();
        mesh.subMeshCount = subMeshCount;
        if( index>0 ) {
            mesh.vertices = vertices.ToArray();
            mesh.colors32 = vcolors.ToArray();
            int tri = 0;
            foreach( int[] index in indices ) {
                // Submesh numbers follow list order, and one material entry is added per submesh
                // so that the renderer's materials line up with them.
                mesh.SetIndices(index,MeshTopology.Lines,tri++);
                materials.Add(material);
            }
            MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();
            renderer.materials = materials.ToArray();
            vertices.Clear();
            vcolors.Clear();
            indices.Clear();
            index = 0;
            emptyTime = 0;
        }
        else {
            // This only counts frames where index is 0, and any submission resets it.
            emptyTime += Time.deltaTime;
            if( emptyTime>5 ) {
                Object.Destroy(this.gameObject);
            }
        }
    }

    private void init() {
        vertices = new List<Vector3>();
        vcolors  = new List<Color32>();
        indices  = new List<int[]>();
        material = new Material(Shader.Find("DebugPrimitive"));
        mesh     = new Mesh();
        mesh.name= "DebugPrimitive";
        MeshFilter filter = gameObject.AddComponent<MeshFilter>();
        filter.mesh = mesh;
        MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
        renderer.castShadows = false;
        renderer.receiveShadows = false;
        index = 0;
    }

    private static DebugPrimitive getDebugPrimitive() {
        // The leading slash limits the search to root objects, and Find only sees active objects.
        GameObject obj = GameObject.Find("/DebugPrimitive");
        if( obj==null ) {
            obj = new GameObject("DebugPrimitive");
            obj.layer = 0;
            // Only this branch calls init, so the lists, mesh and renderer are set up when the
            // object is created here.
            obj.AddComponent<DebugPrimitive>().init();
        }
        return obj.GetComponent<DebugPrimitive>();
    }
}
