/*
 * Builds a grid of LineRenderer lines under two child objects named "Rows" and "Columns". Awake
 * picks up those children if they already exist, and Start only builds a set whose child is
 * missing, so the grid is not duplicated when the component starts again in the editor. Rows lie
 * at each whole y from 0 to height-1 and run from x 0 to length. Columns lie at each whole x from
 * 0 to length-1 and run from y 0 to height.
 */
using UnityEngine;

namespace com.syvefen.fra.utils{
	[ExecuteInEditMode]
	public class GridScript : MonoBehaviour {

		public Material material;

		GameObject rows;
		GameObject columns;

		public Color color = Color.red;

		public Vector2 startingPoint = Vector2.zero;
		[Range(1,1000)]
		public int length = 300;
		[Range(1,200)]
		public int height = 50;

		// Use this for initialization
		public void Awake(){
			
			if (transform.Find ("Rows") != null) {
				rows = transform.Find ("Rows").gameObject;
			}

			if (transform.Find ("Columns") != null) {
				columns = transform.Find ("Columns").gameObject;
			}

		}

		public void Start(){

			// Instantiate the rows
			if(rows == null){
				rows = new GameObject("Rows");
				rows.transform.SetParent(transform);

				for(int i = 0; i < height; i++){
					float width = 0.005f;
					Color lineColor = color;
					// Every tenth line, starting with index 0, is wider (0.02 instead of 0.005)
					// and white instead of color. With height 50 that gives rows 0, 10, 20, 30 and
					// 40.
					if(i % 10 == 0){
						width = 0.02f;
						lineColor = Color.white;
					}

					GameObject row = new GameObject("Row " + i);
					row.transform.SetParent(rows.transform);
					row.AddComponent<LineRenderer>();
					LineRenderer lineRend = row.GetComponent<LineRenderer>();

					lineRend.SetColors(lineColor,lineColor);
					lineRend.SetWidth(width,width);
					lineRend.SetPosition(0, new Vector3(0,i));
					lineRend.SetPosition(1, new Vector3(length,i));
					lineRend.material = material;
				}
			}

			if(columns == null){
				columns = new GameObject("Columns");
				columns.transform.SetParent(transform);
				for(int i =0; i < length; i ++)
				{
					float width = 0.005f;
					Color lineColor = color;
					if(i % 10 == 0){
						width = 0.02f;
						lineColor = Color.white;
					}

					GameObject column = new GameObject("Column " + i);
					column.transform.SetParent(columns.transform);
					column.AddComponent<LineRenderer>();
					LineRenderer lineRend = column.GetComponent<LineRenderer>();
					lineRend.SetColors(lineColor, lineColor);
					lineRend.SetWidth(width,width);
					lineRend.SetPosition(0, new Vector3(i,0));
					lineRend.SetPosition(1, new Vector3(i,height));
					lineRend.material = material;
				}
			}
		}

		// Update is called once per frame
		public void Update () {
		
		}
	}
}
