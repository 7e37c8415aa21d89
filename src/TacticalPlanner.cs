/*
 * Builds a full-screen immediate-mode tactical planning board that creates itself whenever the
 * scene named "WarGame" is loaded. Each OnGUI pass paints the background, a top bar, a tool panel,
 * a notes panel and the grid canvas, and then routes the current event to the canvas input
 * handler. The items list is the shared state: the canvas input handler adds to it, the Select
 * tool, Undo and Clear remove from it, and the canvas draws it in order. Point tools add an item
 * on mouse-down, while drag tools record a start point on mouse-down and commit the item on
 * mouse-up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Guerra2D
{
    public sealed class TacticalPlanner : MonoBehaviour
    {
        /// <summary>
        /// Kept in draw order, so later items paint over earlier ones, Undo removes the last one
        /// and RemoveNearest checks the newest first.
        /// </summary>
        readonly List<PlannerItem> items = new();
        /// <summary>
        /// Starts as Select, the enum's zero value.
        /// </summary>
        PlannerTool tool;
        Vector2 start;
        /// <summary>
        /// True between the mouse-down and the mouse-up of an arrow, rectangle or circle drag;
        /// start holds the snapped press point.
        /// </summary>
        bool drawing;
        string symbolLabel = "INF";
        string textLabel = "OBJ";
        Vector2 leftScroll;
        Vector2 notesScroll;
        string missionNotes = "INTENÇÃO DO COMANDANTE:\n\nFASES:\n1. Preparação\n2. Manobra\n3. Consolidação\n\nROE:\n";
        /// <summary>
        /// Grid spacing in pixels before zoom; only the Zoom + button changes zoom, capping it at
        /// 2, and items keep their screen coordinates, so zoom changes only grid spacing and
        /// snapping.
        /// </summary>
        int grid = 40;
        float zoom = 1f;
        /// <summary>
        /// A 1x1 white texture, tinted through GUI.color, backs every fill and line.
        /// </summary>
        Texture2D white;
        GUIStyle title, heading, body, tiny, centered;
        /// <summary>
        /// Rebuilt on every OnGUI pass before input handling, because HandleCanvasInput and Snap
        /// read it.
        /// </summary>
        Rect canvas;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Bootstrap()
        {
            if (SceneManager.GetActiveScene().name != "WarGame") return;
            // Prevents a second planner, since the sceneLoaded handler and the AfterSceneLoad hook
            // can both run for the same load.
            if (FindFirstObjectByType<TacticalPlanner>() != null) return;
            new GameObject("War Game - Planeador Tático").AddComponent<TacticalPlanner>();
        }
        // The start-up hook runs only once per launch, so every later scene load, such as a return
        // from the menu, calls Bootstrap too.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void ListenForSceneLoads() => SceneManager.sceneLoaded += (scene, mode) => Bootstrap();

        void Awake() => white = Solid(Color.white);
        /// <summary>
        /// The texture is created at runtime, so it is destroyed here with the component.
        /// </summary>
        void OnDestroy() { if (white != null) Destroy(white); }
        void EnsureStyles()
        {
            // GUI.skin can only be read inside OnGUI, so styles are built on the first call; a
            // non-null title marks them as built.
            if (title != null) return;
            title = new GUIStyle(GUI.skin.label) { fontSize = 22, fontStyle = FontStyle.Bold };
            title.normal.textColor = new Color(.93f,.95f,.98f);
            heading = new GUIStyle(title) { fontSize = 14 };
            body = new GUIStyle(GUI.skin.label) { fontSize = 12, wordWrap = true };
            body.normal.textColor = new Color(.84f,.87f,.90f);
            tiny = new GUIStyle(body) { fontSize = 10 };
            centered = new GUIStyle(body) { alignment = TextAnchor.MiddleCenter, fontStyle = FontStyle.Bold };
        }

        void OnGUI()
        {
            EnsureStyles();
            Fill(new Rect(0,0,Screen.width,Screen.height), new Color(.035f,.047f,.058f));
            // Fixed panel sizes; for example, on a 1920x1080 screen the canvas becomes (278, 64,
            // 1334, 1008) after the 8-pixel margins.
            float top=56, left=270, right=300;
            DrawTop(new Rect(0,0,Screen.width,top));
            DrawLeft(new Rect(0,top,left,Screen.height-top));
            DrawRight(new Rect(Screen.width-right,top,right,Screen.height-top));
            canvas = new Rect(left+8,top+8,Screen.width-left-right-16,Screen.height-top-16);
            DrawCanvas(canvas);
            // Runs after drawing so the canvas rect set above is current for the hit test and for
            // snapping.
            HandleCanvasInput(Event.current);
        }
        void DrawTop(Rect r)
        {
            Fill(r,new Color(.075f,.095f,.118f)); GUI.Box(r,GUIContent.none);
            GUI.Label(new Rect(18,7,310,38),"WAR GAME — PLANEADOR TÁTICO", title);
            // Undo removes only the most recent item and does nothing when the list is empty.
            if (GUI.Button(new Rect(r.width-440,11,92,34),"Desfazer") && items.Count>0) items.RemoveAt(items.Count-1);
            if (GUI.Button(new Rect(r.width-340,11,92,34),"Limpar")) items.Clear();
            if (GUI.Button(new Rect(r.width-240,11,92,34),"Zoom +")) zoom=Mathf.Min(2,zoom+.1f);
            // The planner object is not kept across loads, so it goes away with this scene, and
            // Bootstrap builds a new one on return.
            if (GUI.Button(new Rect(r.width-140,11,120,34),"Voltar ao menu")) SceneManager.LoadScene("Menu");
        }
        void DrawLeft(Rect r)
        {
            Fill(r,new Color(.065f,.083f,.102f)); GUI.Box(r,GUIContent.none);
            GUILayout.BeginArea(new Rect(r.x+12,r.y+12,r.width-24,r.height-24));
            GUILayout.Label("FERRAMENTAS", heading);
            leftScroll = GUILayout.BeginScrollView(leftScroll);
            ToolButton(PlannerTool.Select,"Selecionar / apagar"); ToolButton(PlannerTool.Friendly,"Símbolo azul"); ToolButton(PlannerTool.Enemy,"Símbolo vermelho");
            GUILayout.Label("Designação do símbolo", tiny);
            // Unit labels are capped at 8 characters and free text at 24.
            symbolLabel = GUILayout.TextField(symbolLabel,8,GUILayout.Height(28));
            GUILayout.Space(8);
            ToolButton(PlannerTool.Arrow,"Seta de manobra"); ToolButton(PlannerTool.Rectangle,"Área retangular"); ToolButton(PlannerTool.Circle,"Área circular"); ToolButton(PlannerTool.Text,"Texto / objetivo");
            GUILayout.Label("Texto a colocar", tiny);
            textLabel = GUILayout.TextField(textLabel,24,GUILayout.Height(28));
            GUILayout.Space(16);
            GUILayout.Label("INSTRUÇÕES", heading);
            GUILayout.Label("Escolha uma ferramenta. Clique e arraste para desenhar setas ou áreas. Clique para colocar símbolos e texto. Com Selecionar, clique num elemento para o apagar.", body);
            GUILayout.Space(10); GUILayout.Label($"Elementos no plano: {items.Count}", body);
            GUILayout.EndScrollView(); GUILayout.EndArea();
        }
        void ToolButton(PlannerTool value,string label)
        {
            // The active tool's button is tinted, and the previous color is restored so later
            // controls keep their normal color.
            var prev=GUI.backgroundColor; if(tool==value)GUI.backgroundColor=new Color(.38f,.68f,.9f);
            if(GUILayout.Button(label,GUILayout.Height(36)))tool=value; GUI.backgroundColor=prev;
        }
        void DrawRight(Rect r)
        {
            Fill(r,new Color(.065f,.083f,.102f)); GUI.Box(r,GUIContent.none);
            GUILayout.BeginArea(new Rect(r.x+12,r.y+12,r.width-24,r.height-24));
            GUILayout.Label("NOTAS DA MISSÃO", heading);
            notesScroll=GUILayout.BeginScrollView(notesScroll);
            // The minimum height leaves about 160 pixels below for the layers section.
            missionNotes=GUILayout.TextArea(missionNotes,GUILayout.MinHeight(r.height-160));
            GUILayout.EndScrollView(); GUILayout.Space(8); GUILayout.Label("CAMADAS", heading);
            GUILayout.Label("✓ Símbolos\n✓ Manobras\n✓ Áreas\n✓ Anotações", body);
            GUILayout.EndArea();
        }
        void DrawCanvas(Rect r)
        {
            Fill(r,new Color(.18f,.22f,.19f)); GUI.Box(r,GUIContent.none);
            // Grid lines are 1 pixel wide and start at the canvas corner; at zoom 1.5 they sit 60
            // pixels apart.
            float s=grid*zoom; Color c=new Color(.28f,.34f,.29f);
            for(float x=r.x;x<=r.xMax;x+=s)Fill(new Rect(x,r.y,1,r.height),c);
            for(float y=r.y;y<=r.yMax;y+=s)Fill(new Rect(r.x,y,r.width,1),c);
            GUI.Label(new Rect(r.x+12,r.y+8,250,24),"MAPA DE OPERAÇÕES — GRELHA",heading);
            foreach(var it in items)if(it.Visible)DrawItem(it);
            // Live preview from the snapped start to the unsnapped mouse position; it is drawn
            // only and never added to items.
            if(drawing && (tool==PlannerTool.Arrow||tool==PlannerTool.Rectangle||tool==PlannerTool.Circle))DrawItem(new PlannerItem{Tool=tool,A=start,B=Event.current.mousePosition,Label=""});
        }
        void DrawItem(PlannerItem it)
        {
            // Select has no case, so an item with that tool draws nothing.
            switch(it.Tool){
                case PlannerTool.Friendly: DrawSymbol(it.A,it.Label,new Color(.25f,.65f,.95f),false); break;
                case PlannerTool.Enemy: DrawSymbol(it.A,it.Label,new Color(.95f,.30f,.27f),true); break;
                case PlannerTool.Text: GUI.Label(new Rect(it.A.x-60,it.A.y-15,120,30),it.Label,centered); break;
                case PlannerTool.Arrow: DrawArrow(it.A,it.B,new Color(.95f,.82f,.25f)); break;
                case PlannerTool.Rectangle: DrawOutline(RectFrom(it.A,it.B),new Color(.35f,.8f,.42f),3); break;
                case PlannerTool.Circle: DrawCircle(it.A,it.B,new Color(.75f,.45f,.9f)); break;
            }
        }
        void DrawSymbol(Vector2 p,string label,Color c,bool diamond)
        {
            // Friendly units get a filled 52x36 box centered on p, and enemies get a diamond
            // reaching 25 pixels from p; both carry a centered label.
            var r=new Rect(p.x-26,p.y-18,52,36);
            if(!diamond){Fill(r,c);DrawOutline(r,Color.black,2);}else DrawDiamond(p,25,c);
            GUI.Label(new Rect(p.x-30,p.y-12,60,24),label,centered);
        }
        void HandleCanvasInput(Event e)
        {
            // Clicks outside the canvas are left for the panel buttons and text fields; only the
            // mouse-up that ends a drag is taken there.
            if(!canvas.Contains(e.mousePosition) && !(drawing && e.type==EventType.MouseUp))return;
            // Only the left button acts; any other event falls through untouched.
            if(e.type==EventType.MouseDown && e.button==0)
            {
                if(tool==PlannerTool.Select){RemoveNearest(e.mousePosition);e.Use();return;}
                // Point items store the same snapped point in A and B, so their hit box in
                // RemoveNearest is that point grown by 20 pixels on each side.
                if(tool==PlannerTool.Friendly||tool==PlannerTool.Enemy||tool==PlannerTool.Text)
                {items.Add(new PlannerItem{Tool=tool,A=Snap(e.mousePosition),B=Snap(e.mousePosition),Label=tool==PlannerTool.Text?textLabel:symbolLabel});e.Use();return;}
                // For drag tools the item is committed on mouse-up, which the guard above lets
                // through even when the release falls outside the canvas.
                start=Snap(e.mousePosition);drawing=true;e.Use();
            }
            else if(e.type==EventType.MouseUp && e.button==0 && drawing)
            {items.Add(new PlannerItem{Tool=tool,A=start,B=Snap(e.mousePosition),Label=""});drawing=false;e.Use();}
        }
        /// <summary>
        /// Rounds the offset from the canvas corner to the nearest grid step; for example, with
        /// canvas.x 278 and step 40, x 330 gives an offset of 52, which rounds to 1 step and lands
        /// at 318.
        /// </summary>
        Vector2 Snap(Vector2 p){float s=grid*zoom;return new Vector2(canvas.x+Mathf.Round((p.x-canvas.x)/s)*s,canvas.y+Mathf.Round((p.y-canvas.y)/s)*s);}
        /// <summary>
        /// Scans from the newest item and removes at most one: the first whose A lies within 35
        /// pixels of p, or whose A-B bounds, grown by 20 pixels on each side, contain p.
        /// </summary>
        void RemoveNearest(Vector2 p){for(int i=items.Count-1;i>=0;i--){var r=RectFrom(items[i].A,items[i].B);r.xMin-=20;r.yMin-=20;r.xMax+=20;r.yMax+=20;if(Vector2.Distance(items[i].A,p)<35||r.Contains(p)){items.RemoveAt(i);return;}}}
        /// <summary>
        /// Arrowhead barbs run 18 pixels back along the direction d and 9 pixels out along its
        /// normal n; a zero-length arrow has d = 0, so the barbs collapse to a point.
        /// </summary>
        void DrawArrow(Vector2 a,Vector2 b,Color c){DrawLine(a,b,c,4);var d=(b-a).normalized;var n=new Vector2(-d.y,d.x);DrawLine(b,b-d*18+n*9,c,4);DrawLine(b,b-d*18-n*9,c,4);}
        /// <summary>
        /// Rotates the GUI matrix about a so that a horizontal strip, as long as a-b and centered
        /// on a's y, points toward b, then restores the matrix and the color.
        /// </summary>
        void DrawLine(Vector2 a,Vector2 b,Color c,int width)
        {var m=GUI.matrix;var col=GUI.color;float angle=Mathf.Atan2(b.y-a.y,b.x-a.x)*Mathf.Rad2Deg;GUI.color=c;GUIUtility.RotateAroundPivot(angle,a);GUI.DrawTexture(new Rect(a.x,a.y-width/2f,Vector2.Distance(a,b),width),white);GUI.matrix=m;GUI.color=col;}
        /// <summary>
        /// The four strips lie inside r, so the outline does not grow the rectangle.
        /// </summary>
        void DrawOutline(Rect r,Color c,int w){Fill(new Rect(r.x,r.y,r.width,w),c);Fill(new Rect(r.x,r.yMax-w,r.width,w),c);Fill(new Rect(r.x,r.y,w,r.height),c);Fill(new Rect(r.xMax-w,r.y,w,r.height),c);}
        /// <summary>
        /// The circle is centered on A with radius |B - A| and is drawn as 48 straight segments,
        /// starting from angle 0.
        /// </summary>
        void DrawCircle(Vector2 a,Vector2 b,Color c){float rad=Vector2.Distance(a,b);int n=48;Vector2 prev=a+Vector2.right*rad;for(int i=1;i<=n;i++){float ang=i*Mathf.PI*2/n;var cur=a+new Vector2(Mathf.Cos(ang),Mathf.Sin(ang))*rad;DrawLine(prev,cur,c,3);prev=cur;}}
        void DrawDiamond(Vector2 p,float rad,Color c){Vector2[] pts={p+Vector2.up*rad,p+Vector2.right*rad,p+Vector2.down*rad,p+Vector2.left*rad};for(int i=0;i<4;i++)DrawLine(pts[i],pts[(i+1)%4],c,7);}
        /// <summary>
        /// Orders the corners so a drag in any direction gives a rect with non-negative size.
        /// </summary>
        static Rect RectFrom(Vector2 a,Vector2 b)=>Rect.MinMaxRect(Mathf.Min(a.x,b.x),Mathf.Min(a.y,b.y),Mathf.Max(a.x,b.x),Mathf.Max(a.y,b.y));
        void Fill(Rect r,Color c){var p=GUI.color;GUI.color=c;GUI.DrawTexture(r,white);GUI.color=p;}
        /// <summary>
        /// Apply uploads the single pixel to the GPU before the texture is drawn.
        /// </summary>
        static Texture2D Solid(Color c){var t=new Texture2D(1,1);t.SetPixel(0,0,c);t.Apply();return t;}
    }
}
