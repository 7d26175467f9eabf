/*
 * Widens letter spacing by shifting each glyph of a UI Text to the right by _textSpacing times its
 * position in the line. Line turns a character count into a range of vertex indices, with six
 * vertices per character. ModifyMesh splits the text at newlines, lays those ranges end to end,
 * and offsets every vertex after the first character of each line. It then writes the moved
 * vertices back into the VertexHelper's layout of four vertices per quad.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Line
{
    
    int _startVertexIndex;
    int _endVertexIndex;
    int _vertexCount;

    public Line(int startVertexIndex, int length)
    {
        _startVertexIndex = startVertexIndex;
        // Example: a line that starts at index 12 and has 3 characters covers vertices 12 to 29.
        _endVertexIndex = length * 6 - 1 + startVertexIndex;
        _vertexCount = length * 6;
    }
    public int StartVertexIndex
    {
        get
        {
            return _startVertexIndex;
        }
    }

    public int EndVertexIndex
    {
        get
        {
            return _endVertexIndex;
        }
    }

    public int VertexCount
    {
        get
        {
            return _vertexCount;
        }
    }
}

/// <summary>  
/// 效果：修改文本顶点，实现文本间距改变。
/// 继承：BaseMeshEffect  
/// </summary>  
[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
	/// <summary>
	/// The horizontal offset, in local units, added for each character position within a line.
	/// </summary>
	public float _textSpacing=1;

	public override void ModifyMesh(VertexHelper vh)
	{
        // When the effect is inactive or there is no geometry, the generated mesh is left as it
        // is.
        if (!IsActive() || vh.currentVertCount == 0)
        {
            return;
        }

        Text m_Text = GetComponent<Text> ();
        if (m_Text == null) 
        {
            Debug.LogError("Missing Text component");
            return;
        }

        /*get all vertices*/
        List<UIVertex> vertexlist = new List<UIVertex> () ;
        
        // The stream form lists each character quad as two triangles, which gives six vertices per
        // character.
        vh.GetUIVertexStream (vertexlist);
        /*text info*/
        string [] str = m_Text.text.Split('\n');
       
        /*get line info*/
        Line[] linelist = new Line[str.Length];
       
        for (int i = 0; i < linelist.Length; i++)
        {
            if (i== 0 )
            {
                // Every line except the last counts one extra character for its newline; the last
                // line counts none.
                linelist[i] = new Line(0, str[i].Length + 1);
                
            }
            else if(i>0&&i<linelist.Length-1) 
            {
                linelist[i] = new Line(linelist[i - 1].EndVertexIndex+1, str[i].Length+1);
              
            }
            else
            {
                linelist[i] = new Line(linelist[i - 1].EndVertexIndex + 1, str[i].Length);
                
            }
        }

        UIVertex vertex;
        for (int i = 0; i < linelist.Length; i++)
        {
            /*loop every line*/
			for (int j = linelist[i].StartVertexIndex+6; j <= linelist[i].EndVertexIndex; j++)
			{
				//直接修改顶点会出现重复顶点，测试发现重复顶点出现在index的%6后，0，1，2位置，https://forum.unity3d.com/threads/modifymesh-results-in-doubled-vertices.314843/
				//跳过开始和结束的index
				if (j<0 || j >= vertexlist.Count) 
				{
					continue;
				}
				vertex = vertexlist[j];
				// The offset grows by one spacing per character from the start of the line. For
				// example, vertex 14 of a line starting at 0 belongs to character 2 and moves by 2
				// × _textSpacing.
				vertex.position += new Vector3(_textSpacing*((j - linelist[i].StartVertexIndex)/6), 0);
				vertexlist[j] = vertex;
				// Stream slots 0, 1 and 2 map to quad vertices 0, 1 and 2, and slot 4 maps to quad
				// vertex 3. Slots 3 and 5 repeat vertices that are already written. Example:
				// stream index 10 (character 1, slot 4) writes quad vertex 1*4+4-1 = 7.
				if (j % 6 <= 2) {
				
					vh.SetUIVertex (vertex, (j / 6) * 4 + j % 6);
				}
				if (j %6 == 4) 
				{
					vh.SetUIVertex (vertex, (j / 6) * 4 + j % 6 - 1);
				}

			}
		}
	}
}
