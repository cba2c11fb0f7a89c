/*
 * Shows the current score and the best score, updated through StatsManager's score event. Whether
 * _format is set decides which handler is used: the plain one also colours the score and fills the
 * best score, while the format one only sets the score text. MoveScore and ResetScorePosition move
 * the score text for a result screen, and a short-lived label can pop up for tricks.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class ScoreView : View
{
    [SerializeField] private Text _scoreText;
    [SerializeField] private Text _bestScoreText;
    [SerializeField] private Color _bestScoreColor = Color.white;
    private Text _textToMove;
    [SerializeField] private string _format;
    private DateTime _timer;
    public string timerDisplay { get; private set; }

    private readonly string[] RANKS = new [] { "1st", "2nd", "3rd", "4th" };
    [SerializeField] private Color[] _rankColors;
    private Vector2 _initialPosition;
    private Color _initialColor;
    float _lastDisplayTime;
    
    [SerializeField]
    private RectTransform _backflipText;
    private Transform _player;
    private Coroutine _currentBackflipTextAnim;
    
    protected override void OnInitialize()
    {
        // OnDestroy picks its branch the same way, so _format must not change between the two or
        // the handler stays subscribed.
        if (string.IsNullOrEmpty(_format))
        {
            StatsManager.onScoreChanged += SetScore;
        }
        else
        {
            StatsManager.onScoreChanged += SetScoreWithFormat;
        }

        _player = GameObject.FindGameObjectWithTag("Player").transform;
        _initialPosition = _scoreText.rectTransform.anchoredPosition;
        _initialColor = _scoreText.color;
    }

    /// <summary>
    /// Stops any label animation already running so that the new text restarts the full display
    /// time.
    /// </summary>
    private void RiderOnSpin()
    {
        if (_currentBackflipTextAnim != null)
        {
            StopCoroutine(_currentBackflipTextAnim);
        }

        _backflipText.GetComponent<Text>().text = "Backflip X1!";
        
        _currentBackflipTextAnim = StartCoroutine(ShowBackflipText());
    }

    private void RiderOnRockDestroy()
    {
        if (_currentBackflipTextAnim != null)
        {
            StopCoroutine(_currentBackflipTextAnim);
        }

        _backflipText.GetComponent<Text>().text = "Rock Strike!";
        
        _currentBackflipTextAnim = StartCoroutine(ShowBackflipText());
    }

    private void RiderOnRockBounce()
    {
        if (_currentBackflipTextAnim != null)
        {
            StopCoroutine(_currentBackflipTextAnim);
        }

        _backflipText.GetComponent<Text>().text = "Rock Bounce!";
        
        _currentBackflipTextAnim = StartCoroutine(ShowBackflipText());
    }

    /// <summary>
    /// t grows by 0.75 per second, so the label holds for about 1.33s. After the StopText trigger
    /// it stays another 0.5s before it is hidden.
    /// </summary>
    private IEnumerator ShowBackflipText()
    {
        var animator = _backflipText.GetComponent<Animator>();
        
        _backflipText.gameObject.SetActive(true);
        
        float t = 0;
        while (t <= 1)
        {
            yield return null;
            t += Time.deltaTime * 0.75f;
        }
        
        animator.SetTrigger("StopText");
        
        yield return new WaitForSeconds(0.5f);
        
        _backflipText.gameObject.SetActive(false);
        _currentBackflipTextAnim = null;
    }

    private void OnDestroy()
    {
        if (string.IsNullOrEmpty(_format))
        {
            StatsManager.onScoreChanged -= SetScore;
        }
        else
        {
            StatsManager.onScoreChanged -= SetScoreWithFormat;
        }
    }
    
    private void SetScoreWithFormat(int score)
    {
        SetScore(score, _format);
    }

    /// <summary>
    /// The best colour applies only when a best score exists and is reached. With best 0 and score
    /// 10 the colour is the initial one; with best 50 and score 50 it is the best colour. The best
    /// text shows the larger of the two.
    /// </summary>
    public void SetScore(int score)
    {
        _scoreText.text = score.ToString();
        int currentBestScore = StatsManager.instance.bestScore;
        _scoreText.color = score >= currentBestScore && currentBestScore > 0 ? _bestScoreColor : _initialColor;
        _bestScoreText.text = Mathf.Max(score, currentBestScore).ToString();
    }

    /// <summary>
    /// With format "{0} pts" and score 12, the text reads "12 pts". The colour and best score are
    /// left untouched.
    /// </summary>
    public void SetScore(int score, string format)
    {
        _scoreText.text = string.Format(format, score);
    }

    /// <summary>
    /// _textToMove is set only by OnReset, which must run first. Unscaled time keeps the move
    /// running while timeScale is 0. The target y is shifted by this view's own anchored y before
    /// the lerp from the initial position.
    /// </summary>
    public IEnumerator MoveScore(float duration, Vector2 targetAnchoredPosition, bool isBestScore)
    {
        _textToMove.gameObject.SetActive(false);
        RectTransform rectTransform = _scoreText.rectTransform;
        targetAnchoredPosition.y -= ((RectTransform)transform).anchoredPosition.y;
        for (float t = 0f; t <= duration; t += Time.unscaledDeltaTime)
        {
            rectTransform.anchoredPosition = Vector2.Lerp(_initialPosition, targetAnchoredPosition, t / duration);
            yield return null;
        }
        rectTransform.anchoredPosition = targetAnchoredPosition;

        if (isBestScore)
        {
            _scoreText.color = _bestScoreColor;
        }
    }
    
    public void ResetScorePosition()
    {
        _scoreText.rectTransform.anchoredPosition = _initialPosition;
        _scoreText.color = Color.white;
        _textToMove.gameObject.SetActive(true);
    }

    /// <summary>
    /// Makes the best-score text the one hidden by MoveScore and shown again by ResetScorePosition.
    /// </summary>
    public void OnReset()
    {
        _bestScoreText.gameObject.SetActive(true);
        _textToMove = _bestScoreText;
    }
}
