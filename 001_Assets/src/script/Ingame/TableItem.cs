/*
 * Represents one board square: its grid position, the piece on it, the piece it last replaced, and
 * five highlight images it switches on and off. A click forwards the square to
 * GamePlayManager.SelectTableItem. AddChess moves a piece in with a callback that handles a
 * capture. AddChessNormal places a piece at once, re-parenting it at the square's origin with no
 * capture.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableItem : MonoBehaviour {

    public Image imgSelectedEffect, imgCanMoveEffect, imgCanAttackEffect, imgLastMoveEffect,imgLastMoveDotEffect;

    [Space(20)]
    public ChessType defaultChessType; //kiểu khởi tạo

    public ChessBase chess; //quân cờ hiện tại
    public ChessBase chessLast; //quân cờ trước đó

    [HideInInspector]
    public int x, y; //vị trí

    public void ItemClickListener()
    {
        GamePlayManager.Instance.SelectTableItem(this);
    }

    public void Init(int x, int y)
    {
        this.x = x;
        this.y = y;
        Clear(); //clear vị trí
    }

    public void LoadColor(Color cLastMove1, Color cLastMove2, Color cCanMove, Color cAttack) {
        imgSelectedEffect.color = cCanMove;
        imgCanMoveEffect.color = cCanMove;
        imgCanAttackEffect.color = cAttack;
        imgLastMoveEffect.color = cLastMove1;
        imgLastMoveDotEffect.color = cLastMove2;
    }

    public void AddChess(ChessBase chessAdd)
    {
        // chessLast is reset first, so a move onto an empty square leaves it null and the callback
        // skips the capture branch.
        chessLast = null;
        if (HasChess())
        {
            // The occupant is told to die and kept in chessLast so the callback can hide it and
            // count the capture.
            chess.Die();
            chessLast = chess;
        }
        chess = chessAdd;
        // The lambda reads chessLast when it runs, not when Move is called, so a later AddChess on
        // this square before then changes what it sees.
        chessAdd.Move(this, () => { 
            if (chessLast != null)
            {
                GamePlayManager.Instance.stateAnimator.PlayAnim(StateAnimKey.ATTACK);
                chessLast.gameObject.gameObject.SetActive(false);
                GamePlayManager.Instance.AddBooty(new SfsPiece(), true);
            }
            // In CO_UP games OpenAnonymousChess is called after every move, capture or not.
            if(GamePlayManager.gameType == GamePlayType.CO_UP)
            {
                GamePlayManager.Instance.OpenAnonymousChess(new SfsPiece());
            }
        });
    }

    public void AddChessNormal(ChessBase chessAdd)
    {
        chess = chessAdd;
        chessLast = null;

        chess.itemNow = this;
        chess.transform.SetParent(gameObject.transform);
        chess.transform.localPosition = Vector3.zero;
        chess.PlayIdle();
    }

    public bool HasChess()
    {
        return chess != null;
    }

    public bool HasChessGray()
    {
        return chess != null && chess.isUp == false && chess.isGray == true;
    }

    /// <summary>
    /// HasEnemy and HasKing dereference chess, so callers check HasChess first, as ChessSoldier
    /// does.
    /// </summary>
    public bool HasEnemy(ChessPlayer player)
    {
        return chess.player != player;
    }

    public bool HasKing()
    {
        return chess.type == ChessType.KING;
    }

    /// <summary>
    /// Attack reachability is read back from whether the attack highlight is active, so it holds
    /// only while that effect is shown.
    /// </summary>
    public bool IsCanAttacking()
    {
        return imgCanAttackEffect.gameObject.activeSelf;
    }

    public void ShowSelected()
    {
        imgSelectedEffect.gameObject.SetActive(true);
    }

    public void HideSelected()
    {
        imgSelectedEffect.gameObject.SetActive(false);
    }

    public void ShowCanMove()
    {
        imgCanMoveEffect.gameObject.SetActive(true);
    }

    public void HideCanMove()
    {
        imgCanMoveEffect.gameObject.SetActive(false);
    }

    public void ShowCanAttack()
    {
        // Turning on the attack highlight hides the last-move frame; the last-move dot is left as
        // is.
        if (imgLastMoveEffect.gameObject.activeSelf)
        {
            imgLastMoveEffect.gameObject.SetActive(false);
        }
        imgCanAttackEffect.gameObject.SetActive(true);
    }

    public void HideCanAttack()
    {
        imgCanAttackEffect.gameObject.SetActive(false);
    }

    public void ShowLastMove()
    {
        // An empty square gets the dot, an occupied one the frame.
        if(chess == null)
        {
            imgLastMoveDotEffect.gameObject.SetActive(true);
        }
        else
        {
            imgLastMoveEffect.gameObject.SetActive(true);
        }  
    }

    public void HideLastMove()
    {
        imgLastMoveEffect.gameObject.SetActive(false);
        imgLastMoveDotEffect.gameObject.SetActive(false);
    }

    public void HideEffect()
    {
        imgSelectedEffect.gameObject.SetActive(false);
        imgCanMoveEffect.gameObject.SetActive(false);
        imgCanAttackEffect.gameObject.SetActive(false);
        imgLastMoveEffect.gameObject.SetActive(false);
        imgLastMoveDotEffect.gameObject.SetActive(false);
    }

    public void Clear()
    {
        // Only the reference is dropped; the piece object and chessLast are left untouched.
        chess = null;
        HideEffect();
    }

    public void ClearChessLast()
    {
        if(chessLast != null)
        {
            // The previous piece is cleared with false before the reference is released.
            chessLast.Clear(false);
        }
        chessLast = null;
    }
}
