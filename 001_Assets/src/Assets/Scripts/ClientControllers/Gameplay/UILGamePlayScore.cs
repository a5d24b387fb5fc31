/*
 * Plots a running evaluation chart of a game: each move's score becomes a dot along x, red and
 * black line renderers join the evaluated dots, and pending entries blink as loading dots.
 * InputFen with a string containing "moves" asks AIServiceManager for a full "evalscore". Any
 * other string resets the cache to an empty score list. AddMove queues a move and its position,
 * adds a placeholder score, and sends "evalscoreone" requests one at a time. OnAIServiceCallback
 * routes replies to handlers that fill placeholders, extend fen, redraw and request the next
 * queued position. SelectDot and SetDot move the curDot cursor and show its score label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;

public class UILGamePlayScore : MonoBehaviour
{
    //score content
    [Space(20)]
    [Header("===========================================================")]
    public RectTransform rectScore;
    public GameObject goScore;
    //axis Y
    [Space(20)]
    public List<TMPro.TMP_Text> txtScores; //0,1,-1,-2
    [Space(20)]
    public List<GameObject> goLine10s;
    public GameObject goLineCurrent;
    public GameObject goLineLoading;
    //dots
    [Space(20)]
    public GameObject goDot10;
    public GameObject goDotCurrent;
    public GameObject goDotLoading;
    [Space(20)]
    public Transform[] tranPos;
    //line
    [Space(20)]
    public VKLineRenderer vkLineRedChart;
    public VKLineRenderer vkLineBlackChart;
    //loading
    [Space(20)]
    public GameObject goDotLoadingChildPrefab;
    public GameObject goDotLoadingChildContent;
    //in score
    [Space(20)]
    public GameObject goPlayerScore;
    public TMPro.TMP_Text txtPlayerScore;
    public Image imgBgPlayerScore;
    public Color cPlayerBlack;
    public Color cPlayerRed;

    //ai
    private AIServiceManager _aiServiceManager;
    private DAIEvalScoreList _evalScore;

    //possition chart
    private List<string> fenScoreLoadings;
    /// <summary>
    /// Holds positions for evaluated entries only. Placeholders are only ever appended after
    /// evaluated entries, so curDot indexes both this list and _evalScore.gameScores.
    /// </summary>
    private List<Vector2> dots;
    /// <summary>
    /// A pool of loading-dot images. Inactive ones are reused before new ones are created.
    /// </summary>
    private List<Image> imgDotLoadings;
    private bool isInitialized;
    private int curDot;

    private float yTop;
    private float yBottom;
    private float xEnd; //normal to endgame
    private float xStart; //normal to endgame
    private float xRange;

    //work
    public string fen;
    public string fenLoading;
    private System.Action<int> callbackSelectDot;
    private Action callbackLoadScoreSuccess;

    //effect
    private LTDescr ldDotLoading;

    //fake
    private List<string> addMoves; //queue
    private List<string> addFens; //queue
    /// <summary>
    /// True while a full evaluation is outstanding. During that time AddMove only queues and draws
    /// nothing.
    /// </summary>
    private bool isLoadFirst;

    /// <summary>
    /// Coroutines are stopped and the listener removed only if the AI manager was ever created.
    /// </summary>
    public void OnDestroy()
    {
        if(_aiServiceManager != null)
        {
            StopAllCoroutines();
            _aiServiceManager.RemoveListener(OnAIServiceCallback);
        }
    }

    /// <summary>
    /// The chart width follows the notify controller's rect minus 4, unless that rect reports zero.
    /// </summary>
    public void Start()
    {
        Vector2 rectSize = VKNotifyController.Instance.GetRectSize();
        if(rectSize != Vector2.zero)
        {
            rectScore.sizeDelta = new Vector2(rectSize.x-4, rectScore.sizeDelta.y);
        }

        InitScore();
    }

    public void InitAI()
    {
        if (_aiServiceManager == null)
        {
            _aiServiceManager = gameObject.AddComponent<AIServiceManager>();
            _aiServiceManager.AddListener(OnAIServiceCallback);
        }
    }

    /// <summary>
    /// Replies with a non-zero status or an unknown code are ignored. A full evaluation stops all
    /// coroutines, which ends the placeholder animation from IEEffectLoading.
    /// </summary>
    private void OnAIServiceCallback(string code, int status, string data)
    {
        if(status == 0)
        {
            switch (code)
            {
                case "evalscore":
                    StopAllCoroutines();
                    AIEvalScoreHandle(data);
                    break;

                case "evalscoreone":
                    AIEvalScoreOneHandle(data);
                    break;
            }
        }
    }
    
    /// <summary>
    /// The isInitialized guard keeps the lists and queues intact when this is called more than
    /// once.
    /// </summary>
    public void InitScore()
    {
        if (!isInitialized)
        {
            fenScoreLoadings = new List<string>();
            dots = new List<Vector2>();
            imgDotLoadings = new List<Image>();
            addMoves = new List<string>();
            addFens = new List<string>();

            //generate ai
            InitAI();

            //generate eval score
            if (_evalScore != null)
            {
                _evalScore = new DAIEvalScoreList();
            }

            isInitialized = true;
        }
    }

    public void AddCallback(System.Action<int> selectDotAction, System.Action loadSuccessAction)
    {
        callbackSelectDot = selectDotAction;
        callbackLoadScoreSuccess = loadSuccessAction;
    }

    public void ShowScore()
    {
        goScore.SetActive(true);
    }

    public void HideScore()
    {
        goScore.SetActive(false);
    }

    /// <summary>
    /// A string equal to fen is ignored. A string containing "moves" leaves fen unchanged until the
    /// reply arrives. Any other string, such as "X", sets fen to "X moves" and clears the scores.
    /// </summary>
    public void InputFen(string fenT)
    {
        if (!fen.Equals(fenT))
        {
            if (fenT.Contains("moves"))
            {
                fenLoading = fenT;
                isLoadFirst = true;
                StartCoroutine(IEEffectLoading());
                _aiServiceManager.AIQueryEvalScore("evalscore", fenLoading, 10); //-1000 -> 1000 || -20 -> 20
            }
            else
            {
                //crear cache
                fen = fenT + " moves";
                _evalScore = new DAIEvalScoreList() { gameScores = new List<DAIEvalScore>() };
                fenLoading = null;
                isLoadFirst = false;
            }
        }
    }
    
    public void AddMove(string curFen, string curMove, bool isCheck = false)
    {
        // The check marker stays in the queued position so the reply handler can see it. It is
        // removed before the position is sent.
        curFen += isCheck ? "_|_isCheck" : "";
        addMoves.Add(curMove);
        addFens.Add(curFen);

        if (!isLoadFirst)
        {
            AddScoreFake();
            CalChart();

            //chw gui mai
            if (string.IsNullOrEmpty(fenLoading))
            {
                fenLoading = curFen;
                _aiServiceManager.AIQueryEvalScore("evalscoreone", fenLoading.Replace("_|_isCheck", ""), 10); //-1000 -> 1000 || -20 -> 20
            }
        }
    }

    /// <summary>
    /// The lines are emptied by drawing them with the cleared dot list. _evalScore itself is kept.
    /// </summary>
    public void Clear()
    {
        StopAllCoroutines();
        LeanTween.cancel(gameObject);

        fen = "";
        fenLoading = null;

        addMoves.Clear();
        addFens.Clear();
        isLoadFirst = false;

        HideLineDotLoading();
        HideScore();

        Color cNone = new Color(1, 1, 1, 0);

        imgDotLoadings.ForEach(a =>
        {
            if (a.gameObject.activeSelf)
            {
                a.color = cNone;
                a.gameObject.SetActive(false);
            }
        });

        goLineCurrent.SetActive(false);
        goDotCurrent.SetActive(false);

        dots.Clear();

        vkLineRedChart.CreateLine(dots);
        vkLineBlackChart.CreateLine(dots);
    }

    public bool IsActive()
    {
        return goScore.activeSelf;
    }

    public bool IsLoaded()
    {
        return _evalScore != null;
    }

    public string GetBestMove()
    {
        return _evalScore.gameScores[curDot].bestMove;
    }

    /// <summary>
    /// Even indexes return the score as stored and odd indexes negate it, so a score of 1.5 at
    /// index 3 returns -1.5.
    /// </summary>
    public double GetCurrentScore()
    {
        if(curDot % 2 == 0) // black
        {
            return 1 * _evalScore.gameScores[curDot].score;
        }
        return -1 * _evalScore.gameScores[curDot].score;
    }

    /// <summary>
    /// The placeholder copies the previous score, or 0 if there is none, so its dot sits at the
    /// last known height.
    /// </summary>
    private void AddScoreFake()
    {
        DAIEvalScore lastScore = _evalScore.gameScores.LastOrDefault();
        _evalScore.gameScores.Add(new DAIEvalScore() { score = lastScore == null ? 0 : lastScore.score, bestMove = "loading" });
    }

    /// <summary>
    /// The y axis splits each half of the plot into three bands of height eachRange. Scores up to
    /// fAxis[1] fill the first band, up to fAxis[2] the second, and up to fTop the third. For
    /// example, fMax 8 gives fAxis {0,2,5} and fTop 13, and a score of -3.5 maps to -1.5 ×
    /// eachRange. Beyond fMax 5 the labels switch from 2 and 1 to 5 and 2.
    /// </summary>
    private void CalChart(bool isEffect = false)
    {
        StopChangeColorDotLoading();

        //Y
        dots = new List<Vector2>();

        float fMax = _evalScore.gameScores.Max(z => Mathf.Abs((float)z.score));
        float[] fAxis = new float[] { 0, 1, 2 }; //0,1,-1,-2 //5
        float fTop = fMax + 5;
        if(fMax > 5)
        {
            fAxis = new float[] { 0, 2, 5 }; //0,2,-2,-5 //15
        }

        txtScores[0].text = fAxis[2].ToString();
        txtScores[1].text = fAxis[1].ToString();
        txtScores[2].text = "-" + fAxis[1].ToString();
        txtScores[3].text = "-" + fAxis[2].ToString();

        //position
        yTop = tranPos[1].localPosition.y;
        yBottom = tranPos[0].localPosition.y;

        xEnd = tranPos[1].localPosition.x;
        xStart = tranPos[0].localPosition.x;
        // The chart always spans at least 40 slots, so short games fill from the left. Longer
        // games compress to fit the width.
        int fWidth = _evalScore.gameScores.Count;
        if(fWidth < 40)
        {
            fWidth = 40;
        }
        xRange = (xEnd - xStart) / fWidth;

        float eachRange = (yTop - yBottom) / 6;
        // This marker sits at the height of the outer label value fAxis[2].
        goDot10.transform.localPosition = new Vector3(goDot10.transform.localPosition.x, eachRange * 2, 0);
        
        // Grid lines are drawn every 20 slots. A width of 40 shows two lines, at slots 20 and 40,
        // limited by how many line objects exist.
        int line10Count = fWidth / 20;
        for (int i = 0; i < goLine10s.Count; i++)
        {
            if (i < line10Count)
            {
                goLine10s[i].SetActive(true);
                goLine10s[i].transform.localPosition = new Vector3(xStart + xRange * ((i + 1) * 20), 0, 0);
            }
            else
            {
                goLine10s[i].SetActive(false);
            }
        }

        float fTest = 0;
        float fVin = 1;
        float fPos = 0;
        for (int i = 0; i < _evalScore.gameScores.Count; i++)
        {
            fTest = Mathf.Abs((float)_evalScore.gameScores[i].score);
            fVin = (_evalScore.gameScores[i].score < 0 ? -1 : 1);
            if (fTest <= fAxis[1])
            {
                fPos = (fTest / fAxis[1]) * eachRange;
            }
            else if(fTest <= fAxis[2])
            {
                fPos = eachRange + ((fTest - fAxis[1])/ (fAxis[2] - fAxis[1])) * eachRange;
            }
            else
            {
                fPos = eachRange*2 + ((fTest - fAxis[2]) / (fTop - fAxis[2])) * eachRange;
            }

            // Placeholders are drawn as blinking dots and are left out of the line.
            if (_evalScore.gameScores[i].bestMove == "loading")
            {
                ShowDotLoading(new Vector2(xStart + i * xRange, fVin * fPos));
            }
            else
            {
                dots.Add(new Vector2(xStart + i * xRange, fVin * fPos));
            }
        }

        // Only the full-evaluation reply passes true, which grows the line one dot per frame
        // instead of drawing it at once.
        if (!isEffect)
        {
            vkLineRedChart.CreateLine(dots);
            vkLineBlackChart.CreateLine(dots);
        }
        else
        {
            StartCoroutine(IEEffectShowing());
        }
    }

    /// <summary>
    /// pos
    /// </summary>
    public void SelectDot(Vector3 pos)
    {
        if (dots == null || dots.Count <= 0)
        {
            return;
        }

        // Rounds x to the nearest slot. With xStart 0 and xRange 10, a pointer at 24 gives
        // floor(29/10) = 2. The result is clamped to the drawn dots, and the callback fires only
        // when the selection changes.
        int indexSelect = Mathf.FloorToInt((pos.x - xStart + xRange / 2) / xRange);
        if(indexSelect >= dots.Count)
        {
            indexSelect = dots.Count - 1;
        }
        else
        {
            if (indexSelect < 0)
            {
                indexSelect = 0;
            }
        }

        //set
        if (indexSelect != curDot)
        {
            curDot = indexSelect;
            LoadDotCurrent();

            //callback
            if (callbackSelectDot != null)
            {
                callbackSelectDot(indexSelect);
            }
        }
    }

    /// <summary>
    /// index
    /// </summary>
    public void SetDot(int index)
    {
        if (dots == null || dots.Count <= 0)
        {
            return;
        }

        int indexSelect = index;
        if (indexSelect >= dots.Count)
        {
            indexSelect = dots.Count - 1;
        }
        else
        {
            if (indexSelect < 0)
            {
                indexSelect = 0;
            }
        }

        //set
        if (indexSelect != curDot)
        {
            curDot = indexSelect;
            LoadDotCurrent();
        }
    }

    /// <summary>
    /// Even indexes use the red label and odd ones the black label, with move number curDot/2+1, so
    /// index 5 reads as move 3 for black. Odd scores are negated for display. The label box sits on
    /// the left when the cursor is more than 135 units from xStart, and on the right otherwise.
    /// </summary>
    private void LoadDotCurrent()
    {
        goLineCurrent.SetActive(true);
        goLineCurrent.transform.localPosition = new Vector3(dots[curDot].x, goLineCurrent.transform.localPosition.y, 0);
        goDotCurrent.transform.localPosition = new Vector3(0, dots[curDot].y, 0);

        //in game
        double fm = (curDot % 2 == 0 ? 1 : -1) * _evalScore.gameScores[curDot].score;
        string trans = VKLanguage.GetI2LanguageTranslation(curDot % 2 == 0 ? "0_EvalScore/RED_POINT" : "0_EvalScore/BLACK_POINT");
        txtPlayerScore.text = string.Format(trans, (curDot/2)+1, fm.ToString("0.##"));
        imgBgPlayerScore.color = curDot % 2 == 0 ? cPlayerRed : cPlayerBlack;
        imgBgPlayerScore.transform.localPosition = new Vector3(goLineCurrent.transform.localPosition.x - xStart > 135 ? -68 : 68, imgBgPlayerScore.transform.localPosition.y, 0);
    }

    private void ShowLineDotLoading(Vector2 pos)
    {
        goLineLoading.SetActive(true);
        goLineLoading.transform.localPosition = new Vector3(pos.x, goLineLoading.transform.localPosition.y, 0);
        goDotLoading.transform.localPosition = new Vector3(0, pos.y, 0);
    }

    private void HideLineDotLoading()
    {
        goLineLoading.SetActive(false);
    }

    /// <summary>
    /// Starts the blink tween only if none is running.
    /// </summary>
    private void ShowDotLoading(Vector3 pos)
    {
        Image picLoad = imgDotLoadings.FirstOrDefault(a => !a.gameObject.activeSelf);
        if (picLoad == null)
        {
            picLoad = VKCommon.CreateGameObject<Image>(goDotLoadingChildPrefab, goDotLoadingChildContent);
            imgDotLoadings.Add(picLoad);
        }
        picLoad.transform.localPosition = pos;
        picLoad.gameObject.SetActive(true);

        if (ldDotLoading == null)
        {
            StartChangeColorDotLoading();
        }
    }

    /// <summary>
    /// Ping-pongs the alpha of every active loading dot between 0 and 1 each second.
    /// </summary>
    private void StartChangeColorDotLoading()
    {
        ldDotLoading = LeanTween.value(gameObject, value =>
        {
            Color c = new Color(1, 1, 1, value);
            imgDotLoadings.ForEach(a =>
            {
                if (a.gameObject.activeSelf)
                {
                    a.color = c;
                }
            });
        }, 0, 1, 1).setLoopPingPong();
    }

    /// <summary>
    /// Cancels every LeanTween on this object and hides all loading dots. Because CalChart calls
    /// this first, the loading dots are rebuilt on each redraw.
    /// </summary>
    private void StopChangeColorDotLoading()
    {
        LeanTween.cancel(gameObject);
        ldDotLoading = null;

        Color cNone = new Color(1, 1, 1, 0);

        imgDotLoadings.ForEach(a =>
        {
            if (a.gameObject.activeSelf)
            {
                a.color = cNone;
                a.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// A non-200 reply only shows a popup. On success, fen takes the requested string, each queued
    /// move gets a placeholder, and the first queued position is requested.
    /// </summary>
    private void AIEvalScoreHandle(string data)
    {
        DAIEvalScoreList evalScore = LitJson.JsonMapper.ToObject<DAIEvalScoreList>(data);
        if (evalScore.StatusCode != 200)
        {
            LPopup.OpenPopup("ERROR", evalScore.Message, a =>
            {

            }, false);
            return;
        }

        fen = fenLoading;
        _evalScore = evalScore;
        fenLoading = null;
        isLoadFirst = false;

        if (addFens.Count > 0)
        {
            addFens.ForEach(a =>
            {
                AddScoreFake();
            });

            fenLoading = addFens[0];
            _aiServiceManager.AIQueryEvalScore("evalscoreone", fenLoading.Replace("_|_isCheck", ""), 10); //-1000 -> 1000 || -20 -> 20
        }

        CalChart(true);
    }

    /// <summary>
    /// Replies that arrive with an empty queue, for example after Clear, are dropped. When the
    /// evaluated position carries the check marker, the returned score is replaced by the previous
    /// entry's score before it fills the first placeholder, or is appended if there is none.
    /// </summary>
    private void AIEvalScoreOneHandle(string data)
    {
        DAIEvalScoreList evalScore = LitJson.JsonMapper.ToObject<DAIEvalScoreList>(data);
        if (evalScore.StatusCode != 200)
        {
            LPopup.OpenPopup("ERROR", evalScore.Message, a =>
            {

            }, false);
            return;
        }

        if (addMoves.Count <= 0 || addFens.Count <= 0)
        {
            return;
        }

        int findIndex = _evalScore.gameScores.FindIndex(x => "loading".Equals(x.bestMove));
        if (findIndex >= 0)
        {
            if(findIndex > 0 && !string.IsNullOrEmpty(fenLoading) && fenLoading.Contains("_|_isCheck"))
            {
                evalScore.gameScores[0].score = _evalScore.gameScores[findIndex - 1].score;
            }

            _evalScore.gameScores[findIndex].score = evalScore.gameScores[0].score;
            _evalScore.gameScores[findIndex].bestMove = evalScore.gameScores[0].bestMove;
        }
        else
        {
            if(!string.IsNullOrEmpty(fenLoading) && fenLoading.Contains("_|_isCheck") && _evalScore.gameScores.Count > 0)
            {
                evalScore.gameScores[0].score = _evalScore.gameScores.Last().score;
            }
            _evalScore.gameScores.Add(evalScore.gameScores[0]);
        }

        // A separator is added only when it is missing, so "X moves" plus "e2e4" becomes "X moves
        // e2e4".
        fen += (fen.EndsWith(" ") ? "" : " ") + addMoves[0];
        addMoves.RemoveAt(0);
        addFens.RemoveAt(0);

        CalChart();

        if (addFens.Count > 0)
        {
            fenLoading = addFens[0];
            _aiServiceManager.AIQueryEvalScore("evalscoreone", fenLoading.Replace("_|_isCheck", ""), 10); //-1000 -> 1000 || -20 -> 20
        }
        else
        {
            fenLoading = null;
        }

        if(callbackLoadScoreSuccess != null)
        {
            callbackLoadScoreSuccess();
        }
    }

    #region Coroutines

    /// <summary>
    /// Grows the line one dot per frame and puts the loading marker on the newest dot. At the end
    /// curDot becomes -1, so the next SetDot or SelectDot always counts as a change and redraws the
    /// cursor.
    /// </summary>
    private IEnumerator IEEffectShowing()
    {
        int count = 1; //mac dich cho chi den toi
        while (true)
        {
            List<Vector2> addDots = dots.Take(count).ToList();
            vkLineRedChart.CreateLine(addDots);
            vkLineBlackChart.CreateLine(addDots);
            ShowLineDotLoading(dots[count - 1]);

            if (++count > dots.Count)
            {
                HideLineDotLoading();
                curDot = -1;

                if (callbackLoadScoreSuccess != null)
                {
                    callbackLoadScoreSuccess();
                }

                break;
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Lays 40 placeholder dots along the zero line, one every 2 seconds, until the full reply
    /// stops the coroutine. It also sets the x geometry for 40 slots.
    /// </summary>
    private IEnumerator IEEffectLoading()
    {
        xEnd = tranPos[1].localPosition.x;
        xStart = tranPos[0].localPosition.x;
        int maxScore = 40;
        xRange = (xEnd - xStart) / maxScore;

        int count = 0;
        while (true)
        {
            ShowDotLoading(new Vector3(xStart + count * xRange, 0, 0));
            if (++count >= 40)
            {
                break;
            }
            else
            {
                yield return new WaitForSeconds(2f);
            }
        }
    }
    #endregion
}
