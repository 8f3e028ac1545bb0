/*
 * Builds a grid mesh of (widthSegments+1) by (heightSegments+1) vertices with UVs over 0..1 and
 * two triangles per cell. In vertical mode the vertices lie in the XY plane. Row 1 there follows a
 * sine curve whose phase moves 15 degrees per vertex, and the other rows sit at one flat height. X
 * steps come from the bottom table. Otherwise the grid lies flat in XZ. Vertex colors stay at
 * their default value.
 */
using UnityEngine;

public class HillMaker : MonoBehaviour 
{	
    public static Mesh CreatePlaneMesh(string name, int widthSegments, int heightSegments, int width, int height, bool vertical)
	{

        // Clamping to 1..254 keeps at most 255*255 = 65025 vertices, under the 65535 limit of
        // 16-bit mesh indices.
        int wS = Mathf.Clamp(widthSegments, 1, 254);
        int hS = Mathf.Clamp(heightSegments, 1, 254);

        Mesh mesh = new Mesh();
        mesh.name = name;

        int pS_W = wS+1;
        int pS_H = hS+1;

        // Six indices per cell; e.g. 2 by 1 segments give 12 indices over 3*2 = 6 vertices.
        int num_tris = wS * hS * 6;
        int num_verts = pS_W * pS_H;

        Vector3[] vertices = new Vector3[num_verts];
        Vector2[] uv = new Vector2[num_verts];
        Color[] colors = new Color[num_verts];
        int[] triangles = new int[num_tris];
            
        int triIndex = 0;

        float uvFactorX = 1.0f / wS;
        float uvFactorY = 1.0f / hS;     

        float scaleX = width/wS;
        float scaleY = height/hS;

        // Half sizes negated below, so the grid is centred on the origin.
        float posX = width/2.0f;
        float posY = height/2.0f;    

        float halfWidth = -posX;
        float halfHeight = -posY;

        //vertices        
        int hillState = 0;
        int indexHill = 0;
        int maxHill = 12;

        
        float tempX = halfWidth;
        float tempY = halfHeight;

        Vector2[] bottom = new Vector2[11];
        bottom[0] = new Vector2(5,5);
        bottom[1] = new Vector2(5,5);
        bottom[2] = new Vector2(5,5);
        bottom[3] = new Vector2(5,5);
        bottom[4] = new Vector2(5,5);
        bottom[5] = new Vector2(5,5);        
        bottom[6] = new Vector2(5,5);
        bottom[7] = new Vector2(5,5);
        bottom[8] = new Vector2(5,5);
        bottom[9] = new Vector2(5,5);
        bottom[10] = new Vector2(5,5);

        for (float y = 0.0f; y < pS_H; y++) 
        {
            indexHill = 0;
            maxHill = 0;
            hillState = 0;

            // Each row restarts from the first table entry and from the left edge.
            scaleX = bottom[hillState].x;
            scaleY = bottom[hillState].y;

            tempX = halfWidth;

            for (float x = 0.0f; x < pS_W; x++) 
            {
                if(y==1)
                {                                        
                    // The phase grows by 15 degrees before use, so the first vertex sits at sin 15
                    // degrees and 24 vertices make one full wave; with scaleY 5 the row swings 5
                    // units around 1 + halfHeight.
                    float sinY = y + Mathf.Sin((indexHill+=15) * Mathf.Deg2Rad) * scaleY;
                    tempY = sinY + halfHeight;    
                }
                else
                {                                        
                    // Rows other than 1 sit 5*scaleY below halfHeight; with scaleY 5 that is 25
                    // units below.
                    tempY = -1 * 5 * scaleY + halfHeight;
                }

                    
                // X grows before the vertex is placed, so the first vertex lands one step right of
                // the left edge.
                tempX += scaleX;                                

                if(vertical)
                {
                    vertices[triIndex] = new Vector3 (tempX, tempY, 0);   
                }
                else
                {
                    // Flat mode uses the grid indices for x and depth, with y fixed at 0.
                    vertices[triIndex] = new Vector3 (x*scaleX + halfWidth, 0, y*scaleY + halfHeight);                    
                }                

                maxHill++;
                // hillState steps up every 12 vertices and stays on bottom's last entry from the
                // 132nd vertex of a row on.
                if(maxHill == 12)
                {
                    maxHill = 0;
                    hillState = Mathf.Min(hillState + 1, bottom.Length - 1);
                    Debug.Log("step " + hillState);
                    scaleX = bottom[hillState].x;

                    if(y == 1)
                    {
                        scaleY = bottom[hillState].y;
                    }
                }

                // triIndex doubles as the running vertex index, row by row, matching the y*pS_W+x
                // index math below.
                uv[triIndex++] = new Vector2 (x * uvFactorX, y * uvFactorY);

                
            }
        }         

        //triangles
        triIndex = 0;
        for (int y = 0; y < hS; y++) 
        {
            for (int x = 0; x < wS; x++) 
            {
                // Vertex (x, y) sits at y*pS_W+x; each cell's quad splits into two triangles along
                // its diagonal.
                triangles[triIndex + 0] = y * pS_W + x;
                triangles[triIndex + 1] = (y + 1) * pS_W + x;
                triangles[triIndex + 2] = y * pS_W + x + 1;

                triangles[triIndex + 3] = (y + 1) * pS_W + x;
                triangles[triIndex + 4] = (y + 1) * pS_W + x + 1;
                triangles[triIndex + 5] = y * pS_W + x + 1;

                triIndex+=6;
            }
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.colors = colors;
        mesh.triangles = triangles;

        mesh.RecalculateNormals();

        return mesh;
	}
}
