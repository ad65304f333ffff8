/*
 * Wraps one quiz question with its answers, shuffled once at construction, and a countdown timer
 * for answering it. The timer is a lazily created Stopwatch plus a manual offset. Time past is
 * elapsed seconds plus the offset, and time left is the settings duration minus time past, never
 * below 0. TimerStart and TimerPause report resumes and pauses to TriggerManager only when the
 * running state changes. The first SetSelectedAnswer fixes the choice and pauses the timer.
 */
using System;
using System.Collections.Generic;

using Solmevio.Patterns;
using UnityEngine;
using System.Text;

[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
public class QuestionData
{
    /*
     * Atributos
     */
    protected Question m_pQuestion;
    protected List<Answer> m_lAnswers;

    /// <summary>
    /// Seconds allowed to answer, read once from settings. It stays 0 when settings are missing, so
    /// HasTime is false from the start.
    /// </summary>
    protected float m_fDefsDuration;

    /// <summary>
    /// Seconds added through TimerStep on top of the stopwatch time; only TimerStart(true) clears
    /// it.
    /// </summary>
    protected float m_fStep;
    protected System.Diagnostics.Stopwatch m_pTimer;
    /*
     * Ultima Resposta Escolhida
     */
    protected Answer m_pSelectedAnswer;

    /*
     * Métodos
     */
    public QuestionData(Question pQuestion, List<Answer> lAnswers) {
        m_pQuestion = pQuestion;
        if (lAnswers != null)
        {
            // ToArray copies, so only this object's order is shuffled and the caller's list keeps
            // its order. A null list stays null, which GetAnswers and GetAnswersCount treat as no
            // answers.
            Answer[] pCartas = lAnswers.ToArray();
            UtilityScript.Shuffle<Answer>(pCartas);
            m_lAnswers = new List<Answer>(pCartas);
        }
        else m_lAnswers = lAnswers;
        
        InitDefs();
    }

    /*
     * Inicia os valores padrões para a Pergunta
     */
    protected void InitDefs() {
        if (GameManager.GetSettings() != null) {
            this.m_fDefsDuration = GameManager.GetSettings().GetQuestionAnswerDuration();
        }
    }

    // Timer
    protected System.Diagnostics.Stopwatch GetTimer() {
        // Created on first use so every timer method works on the same Stopwatch.
        if (m_pTimer == null) {
            m_pTimer = new System.Diagnostics.Stopwatch();
        }
        return m_pTimer;
    }

    /*
     * Retorna o tempo que a pergunta possui
     */
    public float GetTimeLeft() {
        // Example: duration 20, stopwatch 5.5 and step 2 give time past 7.5 and time left 12.5.
        // Once time past passes 20, this returns 0.
        float fTimeLeft = (GetTotalDuration() - GetTimePast());

        fTimeLeft = Mathf.Max(0, fTimeLeft);

        return fTimeLeft;
    }

    /*
     * Retorna o tempo total da pergunta, não altera conforme o tempo passe
     */
    public float GetTotalDuration()
    {
        return this.m_fDefsDuration;
    }

    public bool IsTimerStarted() {
        return GetTimer().IsRunning;
    }

    /*
     * Retorna o tempo decorrido da pergunta
     */
    public float GetTimePast() {
        return ((float)GetTimer().Elapsed.TotalSeconds + this.m_fStep);
    }

    public void TimerStart(bool bReset = false) {
        // Reports a resume only when the stopwatch is stopped, so calling this while it runs sends
        // no second event.
        if (!GetTimer().IsRunning) {
            TriggerManager.GetInstance().TriggerOnQuestionPaused(false, this);
        }

        // A reset clears both the stopwatch and the step. Without it the timer resumes from the
        // time already used.
        if (bReset) {
            m_fStep = 0.0f;
            GetTimer().Reset();
        }
        GetTimer().Start();
    }

    public void TimerPause() {
        if (GetTimer().IsRunning) {
            TriggerManager.GetInstance().TriggerOnQuestionPaused(true, this);
        }
        GetTimer().Stop();
    }

    /// <summary>
    /// A positive value counts as time spent and shortens time left; a negative one gives time
    /// back.
    /// </summary>
    public void TimerStep(float fSeconds) {
        m_fStep += fSeconds;
    }

    public bool HasTime() {
        return GetTimeLeft() > 0.0f;
    }

    /*
     * Retorna o Id da pergunta
     */
    public long GetQuestionId() {
        return m_pQuestion.id;
    }

    /*
     * Retorna o Texto da Pergunta
     */
    public string GetDescription() {
        if (m_pQuestion != null) {
            return m_pQuestion.question;
        }
        return string.Empty;
    }

    /*
     * Retorna o tema da pergunta
     */
    public long GetThemeId() {
        return m_pQuestion.theme_id;
    }

    /*
     * Retorna o texto de cada resposta
     */
    public string[] GetAnswers() {
        if (m_lAnswers != null) {
            string[] lAnswers = new string[m_lAnswers.Count];
            for (int i = 0; i < lAnswers.Length; i++) {
                if (m_lAnswers[i] != null) lAnswers[i] = m_lAnswers[i].answer;
            }
            return lAnswers;
        }
        return new string[0];
    }

    /*
     * Retorna a dica da pergunta
     */
    public string GetTip() {
        if (m_pQuestion != null) {
            return m_pQuestion.tip;
        }
        return "Lorem ipsum dolor sit amet, consectetur adipiscing elit.";
    }

    /*
     * Retorna se a pergunta possui imagem ou não
     */
    public bool IsImageQuestion() {
        if (m_pQuestion != null) {
            return (m_pQuestion.image != null && m_pQuestion.image != string.Empty);
        }
        return false;
    }

    /*
     * Retorna o path da imagem da pergunta
     */
    public string GetImagePath() {
        if (m_pQuestion != null) {
            return m_pQuestion.image;
        }
        return null;
    }

    public string GetImagePathFull() {
        if (IsImageQuestion()) {
            // The base path and image path are joined as plain strings, with no separator added.
            return GameManager.GetSettings().GetQuestionImageBasePath() + GetImagePath();
        }
        return null;
    }

    /*
     * Questiona se uma determinada resposta está correta ou não
     */
    public bool IsCorrect(Answer pAnswer) {
        if (pAnswer != null) {
            return IsCorrect(pAnswer.id);
        }
        return false;
    }

    /*
     * Questiona se uma determinada resposta está correta ou não
     */
    public bool IsCorrect(long iAnswerId) {
        if (m_pQuestion == null) return false;
        // Compares the id's decimal text with the stored answer text, so id 42 matches only "42".
        if (iAnswerId.ToString() == m_pQuestion.answer) return true;
        return false;
    }

    /*
     * Retorna uma resposta desta pergunta
     */
    public Answer GetAnswer(int iIndex) {
        if ((iIndex < 0) || (iIndex >= m_lAnswers.Count)) {
            return null;
        }
        return m_lAnswers[iIndex];
    }

    /*
     * Retorna a resposta correta desta pergunta
     */
    public Answer GetCorrectAnswer() {
        if (m_pQuestion == null) return null;
        Answer pAnswer = null;

        // int.Parse throws if the stored answer is not a whole number. The loop keeps the last
        // answer whose id matches and returns null when none does.
        int iNormAns = int.Parse(m_pQuestion.answer);

        for (int i = 0; i < m_lAnswers.Count; i++) {
            if (m_lAnswers[i].id == iNormAns) {
                pAnswer = m_lAnswers[i];
            }
        }

        return pAnswer;
    }
    /*
     * Retorna quantidades de respostas possíveis
     */
    public int GetAnswersCount() {
        if (m_lAnswers != null) {
            return m_lAnswers.Count;
        }
        return 0;
    }

    /*
     * Seta a resposta escolhida
     */
    public void SetSelectedAnswer(Answer pSelectedAnswer) {
        // Only the first selection counts; later calls neither replace it nor pause the timer
        // again.
        if (m_pSelectedAnswer == null) {
            m_pSelectedAnswer = pSelectedAnswer;
            TimerPause();
        }
    }

    public bool HasSelectedAnswer() {
        return m_pSelectedAnswer != null;
    }

    public bool IsSelectedAnswerCorrect() {
        if (m_pSelectedAnswer != null) {
            return IsCorrect(m_pSelectedAnswer);
        }
        return false;
    }

    public void Dump() {
    }

    public string DumpString() {
        StringBuilder sString = new StringBuilder(string.Empty);
        sString.Append(m_pQuestion.question).Append("\n");
        for (int i = 0; i < m_lAnswers.Count; i++) {
            if (m_lAnswers[i] != null) { 
                // The correct answer gets a check mark before its number, and numbering starts at
                // 1 in shuffled order.
                if (IsCorrect(m_lAnswers[i])) sString.Append("✔");
                sString.Append((i + 1)).Append(") ").Append(m_lAnswers[i].answer).Append("\n");
            }
        }
        return sString.ToString();
    }

    public string GetThemeNameTexture() {
        return m_pQuestion.theme_id.ToString();
    }

    #region DebugDisplay
    private string Id { get { return m_pQuestion.id.ToString(); } }
    private string CorrectAnswerId { get { return m_pQuestion.answer; } }
    private string Question { get { return m_pQuestion.question; } }

    public string DebuggerDisplay {
        get {
            return System.String.Format("id: {0} Answer: {1} Question: \"{2}\"",
                Id, CorrectAnswerId, Question);
        }
    }
    #endregion
}
