/*
 * Carries the chosen chapter id to the stage chooser and keeps the most recently built context in
 * a static field. Each new context replaces the earlier one there, so other code can reach the
 * latest one.
 */
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;
using DG.Tweening;

namespace ZendaRa
{
    public class ChooseStageContext : BaseContext
    {
        public static ChooseStageContext Instance;
        public int chapterId;

        public ChooseStageContext(int chapterId):base(new UIType("View/HomeScene/ChooseStageView"))
        {
            this.chapterId = chapterId;
            Instance = this;
        }


    }
}
