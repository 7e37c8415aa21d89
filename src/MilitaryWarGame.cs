/*
 * Runs a two-player, shared-screen tactical wargame on a 40 by 20 grid, drawn entirely with
 * Unity's immediate-mode GUI. Play passes through phases: the friendly side places units in its
 * left-hand zone, then the enemy side places units in its right-hand zone, then the sides take
 * turns in which each unit may either move or attack once, until one side has no units left. OnGUI
 * redraws the side panel and the board on every call. Cell clicks go through HandleCellClick to a
 * handler for the current phase, which changes the shared units list, the selection fields and the
 * status message that the next GUI pass shows. Unit symbols are painted pixel by pixel into
 * textures, cached per team and type, and destroyed together with the component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Guerra2D
{
    /// <summary>
    /// All match state lives in the fields of this component, so each new instance created by
    /// Bootstrap starts a fresh match in friendly deployment.
    /// </summary>
    public sealed class MilitaryWarGame : MonoBehaviour
    {
        private const int Columns = 40;
        private const int Rows = 20;
        /// <summary>
        /// Number of columns at each edge where a side may deploy. With Columns at 40, the friendly
        /// side uses x 0 to 4 and the enemy side uses x 35 to 39.
        /// </summary>
        private const int DeploymentDepth = 5;
        /// <summary>
        /// The cap is checked only when a new unit is placed. Repositioning an existing unit does
        /// not count against it.
        /// </summary>
        private const int MaxUnitsPerSide = 20;

        /// <summary>
        /// The catalogue of unit types, filled in Awake. Index 0 is the default selection at start,
        /// when enemy deployment begins, and on reset.
        /// </summary>
        private readonly List<UnitDefinition> definitions = new List<UnitDefinition>();
        /// <summary>
        /// Holds every unit of both sides. Callers keep one unit per cell by checking UnitAt before
        /// any placement or move; the list itself does not enforce this.
        /// </summary>
        private readonly List<BattleUnit> units = new List<BattleUnit>();
        /// <summary>
        /// Keyed by team name and type id, for example "Enemy_armor", so each team and type pair is
        /// built only once.
        /// </summary>
        private readonly Dictionary<string, Texture2D> symbolCache = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Increments once per placed unit. Only ResetGame sets it back to 1; ClearTeam and
        /// removals leave it unchanged.
        /// </summary>
        private int nextUnitId = 1;
        /// <summary>
        /// Increments only when play passes back to the friendly side, so one turn number covers a
        /// friendly move followed by an enemy move.
        /// </summary>
        private int turnNumber = 1;
        private GamePhase phase = GamePhase.FriendlyDeployment;
        private Team activeTeam = Team.Friendly;
        /// <summary>
        /// The type placed when an empty cell in the active zone is clicked while no own unit is
        /// selected.
        /// </summary>
        private UnitDefinition selectedDefinition;
        /// <summary>
        /// During deployment, this is a placed unit waiting to be moved. During battle, it is the
        /// active-team unit that will move or attack. Both handlers only ever store units of the
        /// active team here.
        /// </summary>
        private BattleUnit selectedUnit;
        private Vector2 paletteScroll;
        /// <summary>
        /// The single message line in the panel. In the victory phase it also holds the winner
        /// banner.
        /// </summary>
        private string status = "Jogador 1: escolha uma unidade e coloque-a na zona azul.";

        /// <summary>
        /// Styles are built lazily in EnsureStyles because GUI.skin can only be used inside OnGUI.
        /// </summary>
        private GUIStyle titleStyle;
        private GUIStyle headingStyle;
        private GUIStyle bodyStyle;
        private GUIStyle smallStyle;
        private GUIStyle centeredStyle;
        private GUIStyle cellLabelStyle;
        private GUIStyle overlayTitleStyle;
        /// <summary>
        /// A 1×1 white texture that DrawFilledRect and DrawBackground tint through GUI.color to
        /// paint every solid rectangle.
        /// </summary>
        private Texture2D whiteTexture;

        /// <summary>
        /// Runs after the first scene loads and after every later scene load. The controller is
        /// created only when the active scene is "RockDrill".
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Bootstrap()
        {
            if (SceneManager.GetActiveScene().name != "RockDrill")
                return;

            // Bootstrap is reached from two hooks. This check keeps a single controller per scene.
            if (FindFirstObjectByType<MilitaryWarGame>() != null)
                return;

            var host = new GameObject("Guerra 2D - Controlador");
            host.AddComponent<MilitaryWarGame>();
        }

        /// <summary>
        /// The start-up hook runs only once per launch, so Bootstrap also listens for every later
        /// scene load, such as a return from the menu.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void ListenForSceneLoads()
        {
            SceneManager.sceneLoaded += (scene, mode) => Bootstrap();
        }

        /// <summary>
        /// Builds the catalogue before the first OnGUI call, so definitions[0] exists when it is
        /// selected. It also creates the texture the background and every filled rectangle depend
        /// on.
        /// </summary>
        private void Awake()
        {
            BuildDefinitions();
            selectedDefinition = definitions[0];
            whiteTexture = MakeSolidTexture(Color.white);
        }

        /// <summary>
        /// Textures created at runtime are not released with the component, so the cached symbols
        /// and the white texture are destroyed here.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var texture in symbolCache.Values)
            {
                if (texture != null)
                    Destroy(texture);
            }

            if (whiteTexture != null)
                Destroy(whiteTexture);
        }

        /// <summary>
        /// Each id passed here must match a case in DrawInnerIcon. An id with no matching case gets
        /// only the team frame, with no inner icon.
        /// </summary>
        private void BuildDefinitions()
        {
            definitions.Clear();
            definitions.Add(new UnitDefinition("infantry", "Infantaria", "INF", "Unidade equilibrada para ocupação e combate próximo.", 10, 3, 1, 4));
            definitions.Add(new UnitDefinition("armor", "Blindados", "BLD", "Grande mobilidade, proteção e poder de choque.", 16, 4, 1, 6));
            definitions.Add(new UnitDefinition("artillery", "Artilharia", "ART", "Apoio de fogos a longa distância; vulnerável de perto.", 8, 2, 5, 6));
            definitions.Add(new UnitDefinition("recon", "Reconhecimento", "REC", "Unidade rápida para exploração e manobra.", 8, 6, 2, 3));
            definitions.Add(new UnitDefinition("engineer", "Engenharia", "ENG", "Apoio de mobilidade e combate em terreno preparado.", 11, 3, 1, 4));
            definitions.Add(new UnitDefinition("airdef", "Defesa Aérea", "DA", "Defesa especializada com alcance intermédio.", 9, 3, 4, 5));
            definitions.Add(new UnitDefinition("hq", "Quartel-General", "QG", "Elemento de comando. A sua perda não termina automaticamente o jogo.", 7, 2, 1, 2));
            definitions.Add(new UnitDefinition("logistics", "Logística", "LOG", "Apoio de sustentação com capacidade de combate reduzida.", 8, 3, 1, 2));
            definitions.Add(new UnitDefinition("medical", "Saúde", "MED", "Apoio sanitário. Nesta versão funciona como unidade ligeira.", 7, 3, 1, 1));
            definitions.Add(new UnitDefinition("signals", "Transmissões", "TRS", "Apoio de comunicações e comando.", 7, 3, 2, 2));
        }

        private void EnsureStyles()
        {
            // titleStyle acts as the flag for the whole set, since every style is assigned in the
            // same call.
            if (titleStyle != null)
                return;

            titleStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 22,
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleLeft,
                normal = { textColor = new Color(0.93f, 0.95f, 0.98f) }
            };

            headingStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 15,
                fontStyle = FontStyle.Bold,
                normal = { textColor = new Color(0.92f, 0.94f, 0.97f) }
            };

            bodyStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 13,
                wordWrap = true,
                normal = { textColor = new Color(0.87f, 0.89f, 0.92f) }
            };

            // These copy bodyStyle's colour and word wrapping, so they must be built after
            // bodyStyle. overlayTitleStyle likewise depends on titleStyle.
            smallStyle = new GUIStyle(bodyStyle) { fontSize = 11 };
            centeredStyle = new GUIStyle(bodyStyle) { alignment = TextAnchor.MiddleCenter };
            cellLabelStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 10,
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.LowerCenter,
                normal = { textColor = Color.white }
            };

            overlayTitleStyle = new GUIStyle(titleStyle)
            {
                fontSize = 28,
                alignment = TextAnchor.MiddleCenter
            };
        }

        /// <summary>
        /// Unity can call this several times per frame, once for layout and once for repaint, so
        /// the whole interface is rebuilt from state on each call.
        /// </summary>
        private void OnGUI()
        {
            EnsureStyles();
            DrawBackground();

            // Example on a 1920-pixel-wide screen: 23% is 441.6, which is clamped to 360. The
            // board then gets 1920 − 360 − 42 = 1518 pixels, where 42 is three 14-pixel margins.
            float panelWidth = Mathf.Clamp(Screen.width * 0.23f, 270f, 360f);
            Rect panelRect = new Rect(14, 14, panelWidth, Screen.height - 28);
            Rect boardRect = new Rect(panelRect.xMax + 14, 14, Screen.width - panelRect.width - 42, Screen.height - 28);

            DrawPanel(panelRect);
            DrawBoard(boardRect);
        }

        private void DrawBackground()
        {
            // The previous tint is restored so the background colour does not leak into the
            // controls drawn after it.
            Color old = GUI.color;
            GUI.color = new Color(0.055f, 0.070f, 0.090f);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), whiteTexture);
            GUI.color = old;
        }

        private void DrawPanel(Rect rect)
        {
            DrawFilledRect(rect, new Color(0.090f, 0.115f, 0.140f));
            GUI.Box(rect, GUIContent.none);

            GUILayout.BeginArea(new Rect(rect.x + 14, rect.y + 12, rect.width - 28, rect.height - 24));
            GUILayout.Label("GUERRA 2D", titleStyle, GUILayout.Height(30));
            GUILayout.Label(GetPhaseTitle(), headingStyle);
            GUILayout.Space(5);
            GUILayout.Label(status, bodyStyle, GUILayout.Height(48));
            GUILayout.Space(4);
            DrawTeamSummary();
            GUILayout.Space(8);

            // Only the Victory phase reaches the final else.
            if (phase == GamePhase.FriendlyDeployment || phase == GamePhase.EnemyDeployment)
                DrawDeploymentPanel();
            else if (phase == GamePhase.Battle)
                DrawBattlePanel();
            else
                DrawVictoryPanel();

            GUILayout.Space(6);
            if (GUILayout.Button("Voltar ao menu", GUILayout.Height(30)))
                SceneManager.LoadScene("Menu");
            GUILayout.EndArea();
        }

        /// <summary>
        /// The Battle title names the turn and side, for example "Batalha — Turno 3: Inimigo".
        /// </summary>
        private string GetPhaseTitle()
        {
            switch (phase)
            {
                case GamePhase.FriendlyDeployment:
                    return "Colocação — Nossas Forças";
                case GamePhase.EnemyDeployment:
                    return "Colocação — Inimigo";
                case GamePhase.Battle:
                    return string.Format("Batalha — Turno {0}: {1}", turnNumber, TeamName(activeTeam));
                case GamePhase.Victory:
                    return "Fim da batalha";
                default:
                    return string.Empty;
            }
        }

        private void DrawTeamSummary()
        {
            int friendlyCount = CountUnits(Team.Friendly);
            int enemyCount = CountUnits(Team.Enemy);

            GUILayout.BeginHorizontal();
            // GUI.color tints each summary box in its team colour. It is set back to white
            // afterwards, not to the value it had before.
            GUI.color = FriendlyColor();
            GUILayout.Box(string.Format("NOSSAS FORÇAS\n{0}/{1}", friendlyCount, MaxUnitsPerSide), GUILayout.Height(44));
            GUI.color = EnemyColor();
            GUILayout.Box(string.Format("INIMIGO\n{0}/{1}", enemyCount, MaxUnitsPerSide), GUILayout.Height(44));
            GUI.color = Color.white;
            GUILayout.EndHorizontal();
        }

        private void DrawDeploymentPanel()
        {
            GUILayout.Label("Galeria de unidades", headingStyle);
            GUILayout.Label("Selecione um símbolo e clique numa célula da sua zona. Para reposicionar, selecione uma unidade já colocada e clique numa nova célula.", smallStyle, GUILayout.Height(44));

            paletteScroll = GUILayout.BeginScrollView(paletteScroll, GUILayout.ExpandHeight(true));
            foreach (var def in definitions)
            {
                // The highlighted entry is the type that the next placement click will use.
                bool selected = selectedDefinition == def;
                Color previous = GUI.backgroundColor;
                GUI.backgroundColor = selected ? new Color(0.75f, 0.82f, 0.43f) : Color.white;

                GUILayout.BeginHorizontal(GUI.skin.box, GUILayout.Height(70));
                // The palette shows the active team's shape: a rectangle for friendly, a diamond
                // for enemy.
                GUILayout.Label(GetSymbolTexture(activeTeam, def.Id), GUILayout.Width(58), GUILayout.Height(58));
                GUILayout.BeginVertical();
                if (GUILayout.Button(def.Name, GUILayout.Height(25)))
                {
                    // Picking a type clears selectedUnit, so the next zone click places a new unit
                    // instead of moving the selected one.
                    selectedDefinition = def;
                    selectedUnit = null;
                    status = def.Name + " selecionada. Clique numa célula válida da zona de colocação.";
                }
                GUILayout.Label(string.Format("PV {0}  MOV {1}  ALC {2}  DANO {3}", def.MaxHealth, def.Movement, def.Range, def.Damage), smallStyle);
                GUILayout.Label(def.Description, smallStyle, GUILayout.Height(27));
                GUILayout.EndVertical();
                GUILayout.EndHorizontal();
                GUI.backgroundColor = previous;
            }
            GUILayout.EndScrollView();

            GUILayout.Space(6);
            // GUI.enabled is set back to true after each guarded button so that later controls
            // stay clickable.
            GUI.enabled = selectedUnit != null && selectedUnit.Team == activeTeam;
            if (GUILayout.Button("Remover unidade selecionada", GUILayout.Height(32)))
                RemoveSelectedUnit();
            GUI.enabled = true;

            // A side cannot finish deployment with no units, which means both sides enter battle
            // with at least one unit.
            GUI.enabled = CountUnits(activeTeam) > 0;
            if (GUILayout.Button(phase == GamePhase.FriendlyDeployment ? "Concluir colocação azul" : "Concluir colocação vermelha e iniciar batalha", GUILayout.Height(42)))
                FinishDeployment();
            GUI.enabled = true;

            // Removes every unit of the active side only. The other side's deployment is kept.
            if (GUILayout.Button("Limpar a colocação deste jogador", GUILayout.Height(28)))
                ClearTeam(activeTeam);
        }

        private void DrawBattlePanel()
        {
            GUILayout.Label("Comandos", headingStyle);
            GUILayout.Label("As unidades das duas forças estão sempre visíveis. Selecione uma unidade da equipa ativa e depois mova ou ataque uma unidade adversária.", bodyStyle, GUILayout.Height(72));

            // Shows whichever unit SelectBattleUnit stored, including one that has already acted.
            if (selectedUnit != null)
            {
                GUILayout.BeginVertical(GUI.skin.box);
                GUILayout.Label(selectedUnit.Definition.Name, headingStyle);
                GUILayout.Label("Equipa: " + TeamName(selectedUnit.Team), bodyStyle);
                GUILayout.Label(string.Format("Vida: {0}/{1}", selectedUnit.Health, selectedUnit.Definition.MaxHealth), bodyStyle);
                GUILayout.Label(string.Format("Movimento: {0} | Alcance: {1} | Dano: {2}", selectedUnit.Definition.Movement, selectedUnit.Definition.Range, selectedUnit.Definition.Damage), bodyStyle);
                GUILayout.Label(selectedUnit.Acted ? "Estado: já atuou neste turno" : "Estado: pronta", bodyStyle);
                GUILayout.EndVertical();
            }
            else
            {
                GUILayout.Label("Nenhuma unidade selecionada.", centeredStyle, GUILayout.Height(70));
            }

            // Pushes the turn and restart buttons to the bottom of the panel.
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Terminar turno", GUILayout.Height(46)))
                EndTurn();
            // Returns to friendly deployment with an empty board.
            if (GUILayout.Button("Reiniciar partida", GUILayout.Height(30)))
                ResetGame();
        }

        private void DrawVictoryPanel()
        {
            GUILayout.FlexibleSpace();
            // status holds the winner message written by CheckVictory.
            GUILayout.Label(status, overlayTitleStyle, GUILayout.Height(90));
            GUILayout.Space(20);
            if (GUILayout.Button("Nova partida", GUILayout.Height(50)))
                ResetGame();
            GUILayout.FlexibleSpace();
        }

        /// <summary>
        /// Fits a square grid into the area below the 54-pixel header. Example: for a 1518×1052
        /// area, the available space is 1498×978; 1498/40 = 37.45 and 978/20 = 48.9, so cells are
        /// floor(37.45) = 37 pixels. That gives a 1480×740 board, offset 19 pixels horizontally and
        /// 119 pixels vertically to centre it.
        /// </summary>
        private void DrawBoard(Rect area)
        {
            float top = 54;
            float availableW = area.width - 20;
            float availableH = area.height - top - 20;
            float cell = Mathf.Floor(Mathf.Min(availableW / Columns, availableH / Rows));
            // Cells never shrink below 10 pixels, even if the board then overflows a small window.
            cell = Mathf.Max(10, cell);
            float boardW = cell * Columns;
            float boardH = cell * Rows;
            float originX = area.x + Mathf.Max(10, (area.width - boardW) * 0.5f);
            float originY = area.y + top + Mathf.Max(6, (availableH - boardH) * 0.5f);

            Rect boardHeader = new Rect(area.x, area.y, area.width, 44);
            DrawFilledRect(boardHeader, new Color(0.090f, 0.115f, 0.140f));
            GUI.Box(boardHeader, GUIContent.none);
            GUI.Label(new Rect(boardHeader.x + 14, boardHeader.y + 3, boardHeader.width - 28, 22), "CAMPO DE BATALHA — 40 × 20", headingStyle);
            GUI.Label(new Rect(boardHeader.x + 14, boardHeader.y + 24, boardHeader.width - 28, 18), "40 colunas × 20 linhas  |  Todas as unidades permanecem visíveis", smallStyle);

            // Row y grows downward on screen because GUI coordinates start at the top-left corner.
            for (int y = 0; y < Rows; y++)
            {
                for (int x = 0; x < Columns; x++)
                {
                    Vector2Int position = new Vector2Int(x, y);
                    Rect cellRect = new Rect(originX + x * cell, originY + y * cell, cell, cell);
                    DrawCell(cellRect, position, cell);
                }
            }

            GUI.Label(new Rect(originX, originY + boardH + 2, boardW, 18), "A                                                                                 T", smallStyle);
        }

        /// <summary>
        /// Paints one cell and its unit, and turns it into a click target. Green marks a legal move
        /// destination and red marks an attackable enemy; these appear only while a ready
        /// active-team unit is selected in battle. The selected unit's own cell is painted gold
        /// over either colour.
        /// </summary>
        private void DrawCell(Rect rect, Vector2Int position, float cellSize)
        {
            BattleUnit unit = UnitAt(position);
            Color baseColor = BaseCellColor(position);
            if (phase == GamePhase.Battle && selectedUnit != null && selectedUnit.Team == activeTeam && !selectedUnit.Acted)
            {
                if (unit == null && IsLegalMove(selectedUnit, position))
                    baseColor = new Color(0.20f, 0.52f, 0.28f);
                else if (unit != null && unit.Team != activeTeam && IsUnitVisibleToActivePlayer(unit) && IsLegalAttack(selectedUnit, unit))
                    baseColor = new Color(0.72f, 0.25f, 0.20f);
            }

            if (selectedUnit != null && selectedUnit.Position == position)
                baseColor = new Color(0.78f, 0.66f, 0.20f);

            DrawFilledRect(rect, baseColor);
            GUI.Box(rect, GUIContent.none);
            // An invisible button over the whole cell catches clicks. The icon and label drawn
            // after it are not controls, so they do not take the click.
            if (GUI.Button(rect, GUIContent.none, GUIStyle.none))
                HandleCellClick(position);

            if (unit != null && IsUnitVisibleToActivePlayer(unit))
            {
                // The padding is 9% of the cell, with a 2-pixel minimum; a 37-pixel cell gets
                // 3.33. The icon gives up another 10 pixels of height to make room for the health
                // label.
                float pad = Mathf.Max(2, cellSize * 0.09f);
                Rect iconRect = new Rect(rect.x + pad, rect.y + pad, rect.width - pad * 2, rect.height - pad * 2 - 10);
                GUI.DrawTexture(iconRect, GetSymbolTexture(unit.Team, unit.Definition.Id), ScaleMode.ScaleToFit, true);
                Rect hpRect = new Rect(rect.x + 1, rect.yMax - 14, rect.width - 2, 13);
                GUI.Label(hpRect, string.Format("{0} PV", unit.Health), cellLabelStyle);
                // A small grey square in the top-right corner marks a unit that has already acted
                // this turn.
                if (unit.Acted && phase == GamePhase.Battle)
                    DrawFilledRect(new Rect(rect.xMax - 9, rect.y + 2, 7, 7), new Color(0.25f, 0.25f, 0.25f));
            }
        }

        /// <summary>
        /// Returns true for every non-null unit, so both sides' units are always drawn and
        /// highlighted.
        /// </summary>
        private bool IsUnitVisibleToActivePlayer(BattleUnit unit)
        {
            // As unidades de ambas as equipas aparecem sempre.
            return unit != null;
        }

        /// <summary>
        /// Cells alternate shade by the parity of x + y, and each zone has its own colour by
        /// column. Example: (3,4) lies in the blue zone because x is below 5, and its sum of 7 is
        /// odd, so it takes the darker blue.
        /// </summary>
        private Color BaseCellColor(Vector2Int position)
        {
            bool alternate = ((position.x + position.y) % 2) == 0;
            if (position.x < DeploymentDepth)
                return alternate ? new Color(0.14f, 0.27f, 0.38f) : new Color(0.12f, 0.23f, 0.33f);
            if (position.x >= Columns - DeploymentDepth)
                return alternate ? new Color(0.39f, 0.18f, 0.18f) : new Color(0.33f, 0.15f, 0.15f);
            return alternate ? new Color(0.25f, 0.28f, 0.25f) : new Color(0.21f, 0.24f, 0.21f);
        }

        private void HandleCellClick(Vector2Int position)
        {
            if (phase == GamePhase.FriendlyDeployment || phase == GamePhase.EnemyDeployment)
            {
                HandleDeploymentClick(position);
                return;
            }

            if (phase == GamePhase.Battle)
                HandleBattleClick(position);
        }

        /// <summary>
        /// The order of checks matters. An occupied cell is handled first: an own unit is selected,
        /// an enemy unit is refused. Next comes the zone check, then repositioning, then the unit
        /// cap, then placement. Because repositioning comes before the cap, a side at 20 units can
        /// still move its units.
        /// </summary>
        private void HandleDeploymentClick(Vector2Int position)
        {
            BattleUnit occupying = UnitAt(position);
            if (occupying != null)
            {
                if (occupying.Team == activeTeam)
                {
                    selectedUnit = occupying;
                    selectedDefinition = occupying.Definition;
                    status = occupying.Definition.Name + " selecionada. Clique noutra célula válida para a reposicionar ou use Remover.";
                    return;
                }

                status = "Esta unidade pertence ao outro jogador e não pode ser alterada.";
                return;
            }

            // This check comes before repositioning, so a moved unit also stays inside its own
            // zone.
            if (!IsDeploymentCell(activeTeam, position))
            {
                status = activeTeam == Team.Friendly
                    ? "As Nossas Forças só podem ser colocadas nas primeiras cinco colunas azuis."
                    : "O Inimigo só pode ser colocado nas últimas cinco colunas vermelhas.";
                return;
            }

            // A repositioned unit is known to land on an empty cell, because occupied cells
            // returned earlier.
            if (selectedUnit != null && selectedUnit.Team == activeTeam)
            {
                selectedUnit.Position = position;
                status = selectedUnit.Definition.Name + " reposicionada.";
                selectedUnit = null;
                return;
            }

            if (CountUnits(activeTeam) >= MaxUnitsPerSide)
            {
                status = string.Format("Limite de {0} unidades atingido.", MaxUnitsPerSide);
                return;
            }

            if (selectedDefinition == null)
            {
                status = "Escolha primeiro um tipo de unidade na galeria.";
                return;
            }

            // The post-increment gives this unit the current id and advances the counter for the
            // next one.
            units.Add(new BattleUnit(nextUnitId++, activeTeam, selectedDefinition, position));
            status = selectedDefinition.Name + " colocada. Pode continuar a adicionar unidades.";
        }

        /// <summary>
        /// Handles a battle click. A click with nothing selected, or on an own unit, changes the
        /// selection. Otherwise the selected ready unit moves to an empty cell or attacks the enemy
        /// unit clicked. Moving and attacking each use up the unit's single action for the turn.
        /// </summary>
        private void HandleBattleClick(Vector2Int position)
        {
            BattleUnit clicked = UnitAt(position);

            if (selectedUnit == null)
            {
                SelectBattleUnit(clicked);
                return;
            }

            // Clicking another own unit always switches the selection, even if the current unit
            // has already acted.
            if (clicked != null && clicked.Team == activeTeam)
            {
                SelectBattleUnit(clicked);
                return;
            }

            // Clears a selection that cannot act, such as a unit that has already moved or
            // attacked this turn.
            if (selectedUnit.Team != activeTeam || selectedUnit.Acted)
            {
                status = "Escolha uma unidade da equipa ativa que ainda não tenha atuado.";
                selectedUnit = null;
                return;
            }

            if (clicked == null)
            {
                if (IsLegalMove(selectedUnit, position))
                {
                    selectedUnit.Position = position;
                    // Moving uses up the action, so a unit cannot move and then attack in the same
                    // turn.
                    selectedUnit.Acted = true;
                    status = selectedUnit.Definition.Name + " movimentou-se e concluiu a sua ação.";
                    selectedUnit = null;
                }
                else
                {
                    status = "Movimento inválido: destino ocupado ou fora do alcance de movimento.";
                }
                return;
            }

            if (clicked.Team != activeTeam)
            {
                if (IsLegalAttack(selectedUnit, clicked))
                {
                    // Damage is subtracted straight from health with no defence. Example: a target
                    // with 10 health takes 4 damage and keeps 6; the third hit takes it to −2, and
                    // it is removed.
                    clicked.Health -= selectedUnit.Definition.Damage;
                    selectedUnit.Acted = true;
                    string attackerName = selectedUnit.Definition.Name;
                    if (clicked.Health <= 0)
                    {
                        string defenderName = clicked.Definition.Name;
                        // The destroyed unit leaves the list at once, which also frees its cell
                        // for later moves.
                        units.Remove(clicked);
                        status = attackerName + " destruiu " + defenderName + ".";
                    }
                    else
                    {
                        status = string.Format("{0} atacou {1}: {2} PV restantes.", attackerName, clicked.Definition.Name, clicked.Health);
                    }
                    selectedUnit = null;
                    // Victory is checked only here, because an attack is the only way a unit is
                    // destroyed in battle.
                    CheckVictory();
                }
                else
                {
                    status = "O alvo está fora do alcance desta unidade.";
                }
            }
        }

        /// <summary>
        /// A null unit, meaning an empty cell, clears the selection. An enemy unit leaves the
        /// current selection unchanged. A unit that has already acted can still be selected to view
        /// its details, but it gets no highlights and cannot act.
        /// </summary>
        private void SelectBattleUnit(BattleUnit unit)
        {
            if (unit == null)
            {
                selectedUnit = null;
                status = "Nenhuma unidade nessa célula.";
                return;
            }

            if (unit.Team != activeTeam)
            {
                status = "Não pode selecionar uma unidade adversária como unidade ativa.";
                return;
            }

            selectedUnit = unit;
            status = unit.Acted
                ? unit.Definition.Name + " já atuou neste turno."
                : string.Format("{0} selecionada: MOV {1}, ALC {2}.", unit.Definition.Name, unit.Definition.Movement, unit.Definition.Range);
        }

        /// <summary>
        /// Uses grid distance only and ignores units between the two cells, so a unit can pass
        /// through others. Example: with a movement of 3, going from (2,5) to (4,6) costs 2 + 1 = 3
        /// and is legal, while (5,6) costs 4 and is not.
        /// </summary>
        private bool IsLegalMove(BattleUnit unit, Vector2Int destination)
        {
            return UnitAt(destination) == null && Manhattan(unit.Position, destination) <= unit.Definition.Movement;
        }

        /// <summary>
        /// Range uses the same Manhattan measure, with no line-of-sight check.
        /// </summary>
        private bool IsLegalAttack(BattleUnit attacker, BattleUnit target)
        {
            return target.Team != attacker.Team && Manhattan(attacker.Position, target.Position) <= attacker.Definition.Range;
        }

        private static int Manhattan(Vector2Int a, Vector2Int b)
        {
            return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
        }

        /// <summary>
        /// Reachable only from the deployment panel, which enables this button only for a selected
        /// unit of the active side.
        /// </summary>
        private void RemoveSelectedUnit()
        {
            if (selectedUnit == null)
                return;
            string name = selectedUnit.Definition.Name;
            units.Remove(selectedUnit);
            selectedUnit = null;
            status = name + " removida da colocação.";
        }

        /// <summary>
        /// The first call hands deployment to the enemy side. The second call starts the battle on
        /// turn 1 with the friendly side. Selection is cleared on both calls so that no unit
        /// carries over into the next phase.
        /// </summary>
        private void FinishDeployment()
        {
            selectedUnit = null;
            if (phase == GamePhase.FriendlyDeployment)
            {
                phase = GamePhase.EnemyDeployment;
                activeTeam = Team.Enemy;
                selectedDefinition = definitions[0];
                status = "Jogador 2: coloque as Forças Inimigas na zona vermelha. As unidades azuis permanecem visíveis.";
            }
            else
            {
                phase = GamePhase.Battle;
                activeTeam = Team.Friendly;
                turnNumber = 1;
                // Only the side about to act is reset here. The enemy side is reset when EndTurn
                // passes play to it.
                ResetActedForTeam(activeTeam);
                status = "Nossas Forças iniciam. Todas as unidades estão visíveis.";
            }
        }

        /// <summary>
        /// Passes play to the other side whether or not its units have acted. Example: ending the
        /// friendly move on turn 1 keeps turn 1 for the enemy, and ending the enemy move makes it
        /// turn 2.
        /// </summary>
        private void EndTurn()
        {
            selectedUnit = null;
            activeTeam = activeTeam == Team.Friendly ? Team.Enemy : Team.Friendly;
            if (activeTeam == Team.Friendly)
                turnNumber++;
            ResetActedForTeam(activeTeam);
            status = "Turno de " + TeamName(activeTeam) + ". Todas as unidades permanecem visíveis.";
        }

        /// <summary>
        /// The battle ends as soon as one side has no units left. The surviving side is named as
        /// the winner.
        /// </summary>
        private void CheckVictory()
        {
            bool friendlyAlive = CountUnits(Team.Friendly) > 0;
            bool enemyAlive = CountUnits(Team.Enemy) > 0;
            if (friendlyAlive && enemyAlive)
                return;

            phase = GamePhase.Victory;
            status = friendlyAlive ? "VITÓRIA DAS NOSSAS FORÇAS" : "VITÓRIA DO INIMIGO";
            selectedUnit = null;
        }

        /// <summary>
        /// Cached symbol textures are kept, since they do not depend on match state.
        /// </summary>
        private void ResetGame()
        {
            units.Clear();
            nextUnitId = 1;
            turnNumber = 1;
            phase = GamePhase.FriendlyDeployment;
            activeTeam = Team.Friendly;
            selectedDefinition = definitions[0];
            selectedUnit = null;
            status = "Jogador 1: escolha uma unidade e coloque-a na zona azul.";
        }

        private void ClearTeam(Team team)
        {
            // Selection is cleared because the selected unit may be among those removed.
            units.RemoveAll(unit => unit.Team == team);
            selectedUnit = null;
            status = "Colocação de " + TeamName(team) + " limpa.";
        }

        private void ResetActedForTeam(Team team)
        {
            foreach (var unit in units)
            {
                if (unit.Team == team)
                    unit.Acted = false;
            }
        }

        /// <summary>
        /// A linear scan; the list holds at most 20 units per side.
        /// </summary>
        private int CountUnits(Team team)
        {
            int count = 0;
            foreach (var unit in units)
            {
                if (unit.Team == team)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Returns the first unit found on the cell. This relies on each cell holding at most one
        /// unit.
        /// </summary>
        private BattleUnit UnitAt(Vector2Int position)
        {
            foreach (var unit in units)
            {
                if (unit.Position == position)
                    return unit;
            }
            return null;
        }

        /// <summary>
        /// Only columns are restricted. Any row inside the side's edge columns is a valid
        /// deployment cell.
        /// </summary>
        private static bool IsDeploymentCell(Team team, Vector2Int position)
        {
            return team == Team.Friendly
                ? position.x < DeploymentDepth
                : position.x >= Columns - DeploymentDepth;
        }

        private static string TeamName(Team team)
        {
            return team == Team.Friendly ? "Nossas Forças" : "Inimigo";
        }

        private static Color FriendlyColor()
        {
            return new Color(0.32f, 0.68f, 0.96f);
        }

        private static Color EnemyColor()
        {
            return new Color(0.96f, 0.38f, 0.32f);
        }

        /// <summary>
        /// Tints the white texture to the given colour and restores the previous GUI colour
        /// afterwards.
        /// </summary>
        private void DrawFilledRect(Rect rect, Color color)
        {
            Color old = GUI.color;
            GUI.color = color;
            GUI.DrawTexture(rect, whiteTexture);
            GUI.color = old;
        }

        /// <summary>
        /// Builds a 96-pixel symbol the first time a team and type pair is requested, then returns
        /// the same texture on every later call.
        /// </summary>
        private Texture2D GetSymbolTexture(Team team, string type)
        {
            string key = team.ToString() + "_" + type;
            Texture2D cached;
            if (symbolCache.TryGetValue(key, out cached))
                return cached;

            Texture2D texture = BuildMilitarySymbol(team, type, 96);
            symbolCache[key] = texture;
            return texture;
        }

        private static Texture2D MakeSolidTexture(Color color)
        {
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            texture.SetPixel(0, 0, color);
            // Apply uploads the pixel written by SetPixel; without it the texture would not show
            // the colour.
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// Paints a team frame, then the type icon over it, into a new texture. Texture pixel rows
        /// count upward from row 0 at the bottom. At size 96, the friendly rectangle spans (10,20)
        /// to (85,75), and the enemy diamond is centred at (48,48) with a radius of 40.
        /// </summary>
        private static Texture2D BuildMilitarySymbol(Team team, string type, int size)
        {
            Texture2D tex = new Texture2D(size, size, TextureFormat.RGBA32, false);
            tex.filterMode = FilterMode.Bilinear;
            tex.wrapMode = TextureWrapMode.Clamp;

            Color transparent = new Color(0, 0, 0, 0);
            Color fill = team == Team.Friendly ? new Color(0.36f, 0.70f, 0.98f, 0.92f) : new Color(0.98f, 0.39f, 0.34f, 0.92f);
            Color border = new Color(0.04f, 0.06f, 0.08f, 1f);

            // Every pixel is first set to transparent, so only the frame and the icon are visible
            // when the symbol is drawn over a cell.
            Color[] pixels = new Color[size * size];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = transparent;
            tex.SetPixels(pixels);

            if (team == Team.Friendly)
            {
                FillRect(tex, 10, 20, size - 11, size - 21, fill);
                DrawRect(tex, 10, 20, size - 11, size - 21, border, 4);
            }
            else
            {
                FillDiamond(tex, size / 2, size / 2, size / 2 - 8, fill);
                DrawDiamond(tex, size / 2, size / 2, size / 2 - 8, border, 4);
            }

            // The icon is drawn after the fill so its dark strokes sit on top of the team colour.
            DrawInnerIcon(tex, type, border, size);
            // A single Apply at the end uploads all the SetPixel changes at once.
            tex.Apply();
            return tex;
        }

        /// <summary>
        /// Draws the type's icon inside a box that depends on size. At 96 this box is x 25 to 70
        /// and y 30 to 65, with both mid and center at 48. A type with no matching case draws
        /// nothing.
        /// </summary>
        private static void DrawInnerIcon(Texture2D texture, string type, Color color, int size)
        {
            int left = 25;
            int right = size - 26;
            int top = 30;
            int bottom = size - 31;
            int mid = size / 2;
            int center = size / 2;
            switch (type)
            {
                case "infantry":
                    DrawLine(texture, left, top, right, bottom, color, 4);
                    DrawLine(texture, left, bottom, right, top, color, 4);
                    break;
                case "armor":
                    DrawEllipse(texture, mid, center, 25, 13, color, 4);
                    break;
                case "artillery":
                    FillCircle(texture, mid, center, 8, color);
                    DrawLine(texture, left, center, right, center, color, 3);
                    break;
                case "recon":
                    DrawLine(texture, left, top + 4, right, bottom - 4, color, 5);
                    FillCircle(texture, left + 3, top + 3, 4, color);
                    FillCircle(texture, right - 3, bottom - 3, 4, color);
                    break;
                case "engineer":
                    DrawLine(texture, left, top, left, bottom, color, 4);
                    DrawLine(texture, left, bottom, right, bottom, color, 4);
                    DrawLine(texture, left, center, right - 8, center, color, 4);
                    DrawLine(texture, left, top, right, top, color, 4);
                    break;
                case "airdef":
                    DrawLine(texture, left, top, mid, bottom, color, 4);
                    DrawLine(texture, mid, bottom, right, top, color, 4);
                    DrawLine(texture, left + 8, center - 3, right - 8, center - 3, color, 4);
                    break;
                case "hq":
                    DrawLine(texture, mid, top, mid, bottom, color, 4);
                    DrawLine(texture, mid, bottom, right - 4, bottom - 10, color, 4);
                    break;
                case "logistics":
                    DrawRect(texture, left + 6, top + 4, right - 6, bottom - 4, color, 4);
                    DrawLine(texture, left + 8, top + 6, right - 8, bottom - 6, color, 3);
                    break;
                case "medical":
                    FillRect(texture, mid - 5, top + 4, mid + 5, bottom - 4, color);
                    FillRect(texture, left + 6, center - 5, right - 6, center + 5, color);
                    break;
                case "signals":
                    DrawLine(texture, mid + 6, bottom, mid - 8, center + 4, color, 5);
                    DrawLine(texture, mid - 8, center + 4, mid + 5, center + 4, color, 5);
                    DrawLine(texture, mid + 5, center + 4, mid - 8, top, color, 5);
                    break;
            }
        }

        /// <summary>
        /// Bounds are inclusive and are clipped to the texture, so parts that fall outside are
        /// skipped rather than written.
        /// </summary>
        private static void FillRect(Texture2D tex, int x0, int y0, int x1, int y1, Color c)
        {
            for (int y = Mathf.Max(0, y0); y <= Mathf.Min(tex.height - 1, y1); y++)
            {
                for (int x = Mathf.Max(0, x0); x <= Mathf.Min(tex.width - 1, x1); x++)
                    tex.SetPixel(x, y, c);
            }
        }

        /// <summary>
        /// Thickness is made from nested one-pixel outlines, each moved one pixel inward, so the
        /// border grows toward the inside of the rectangle.
        /// </summary>
        private static void DrawRect(Texture2D tex, int x0, int y0, int x1, int y1, Color c, int thickness)
        {
            for (int t = 0; t < thickness; t++)
            {
                DrawLine(tex, x0 + t, y0 + t, x1 - t, y0 + t, c, 1);
                DrawLine(tex, x1 - t, y0 + t, x1 - t, y1 - t, c, 1);
                DrawLine(tex, x1 - t, y1 - t, x0 + t, y1 - t, c, 1);
                DrawLine(tex, x0 + t, y1 - t, x0 + t, y0 + t, c, 1);
            }
        }

        /// <summary>
        /// Each row's half-width is radius − |y|. Example: with a radius of 40, row 0 spans 81
        /// pixels and rows ±40 are a single pixel.
        /// </summary>
        private static void FillDiamond(Texture2D tex, int cx, int cy, int radius, Color c)
        {
            for (int y = -radius; y <= radius; y++)
            {
                int span = radius - Mathf.Abs(y);
                for (int x = -span; x <= span; x++)
                    SafeSet(tex, cx + x, cy + y, c);
            }
        }

        /// <summary>
        /// Each pass draws the outline with the radius one smaller, so the border thickens inward
        /// as in DrawRect.
        /// </summary>
        private static void DrawDiamond(Texture2D tex, int cx, int cy, int radius, Color c, int thickness)
        {
            for (int t = 0; t < thickness; t++)
            {
                int r = radius - t;
                DrawLine(tex, cx, cy + r, cx + r, cy, c, 1);
                DrawLine(tex, cx + r, cy, cx, cy - r, c, 1);
                DrawLine(tex, cx, cy - r, cx - r, cy, c, 1);
                DrawLine(tex, cx - r, cy, cx, cy + r, c, 1);
            }
        }

        /// <summary>
        /// Plots one point per whole degree. Thickness comes from shrinking both radii by one pixel
        /// for each extra pass.
        /// </summary>
        private static void DrawEllipse(Texture2D tex, int cx, int cy, int rx, int ry, Color c, int thickness)
        {
            for (int deg = 0; deg < 360; deg++)
            {
                float rad = deg * Mathf.Deg2Rad;
                for (int t = 0; t < thickness; t++)
                {
                    int x = Mathf.RoundToInt(cx + (rx - t) * Mathf.Cos(rad));
                    int y = Mathf.RoundToInt(cy + (ry - t) * Mathf.Sin(rad));
                    SafeSet(tex, x, y, c);
                }
            }
        }

        /// <summary>
        /// Fills every pixel whose squared distance from the centre is within radius², which avoids
        /// square roots.
        /// </summary>
        private static void FillCircle(Texture2D tex, int cx, int cy, int radius, Color c)
        {
            int r2 = radius * radius;
            for (int y = -radius; y <= radius; y++)
            {
                for (int x = -radius; x <= radius; x++)
                {
                    if (x * x + y * y <= r2)
                        SafeSet(tex, cx + x, cy + y, c);
                }
            }
        }

        /// <summary>
        /// A Bresenham line in integer steps, with both endpoints included. Each point stamps a
        /// square with side 2 × (thickness / 2) + 1: thickness 1 gives a single pixel, 3 gives 3×3,
        /// and both 4 and 5 give 5×5.
        /// </summary>
        private static void DrawLine(Texture2D tex, int x0, int y0, int x1, int y1, Color c, int thickness)
        {
            int dx = Mathf.Abs(x1 - x0), sx = x0 < x1 ? 1 : -1;
            int dy = -Mathf.Abs(y1 - y0), sy = y0 < y1 ? 1 : -1;
            int err = dx + dy;
            while (true)
            {
                int half = Mathf.Max(0, thickness / 2);
                for (int yy = -half; yy <= half; yy++)
                {
                    for (int xx = -half; xx <= half; xx++)
                        SafeSet(tex, x0 + xx, y0 + yy, c);
                }
                // The loop ends only on reaching the end point exactly. Each step moves x0 or y0,
                // or both, toward it, so the loop always terminates.
                if (x0 == x1 && y0 == y1)
                    break;
                int e2 = 2 * err;
                // Both branches can run in the same step, which produces a diagonal move.
                if (e2 >= dy)
                {
                    err += dy;
                    x0 += sx;
                }
                if (e2 <= dx)
                {
                    err += dx;
                    y0 += sy;
                }
            }
        }

        /// <summary>
        /// Silently skips coordinates outside the texture, so shapes near an edge are clipped
        /// instead of writing out of range.
        /// </summary>
        private static void SafeSet(Texture2D tex, int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= tex.width || y >= tex.height)
                return;
            tex.SetPixel(x, y, c);
        }
    }
}
