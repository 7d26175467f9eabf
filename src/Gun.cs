/*
 * Holds public recoil, aim-start offset, fire-mode and attack settings as plain fields; the class
 * itself has no methods.
 */
using ZendaRa.StrategyGameKit;
using ZendaRa.Utilities;
using UnityEngine;

public class Gun
{
    public float recoilMin = 0;  // 开始后坐力抖动量
    public float recoilMax;   // 后坐力抖动量上限
    public float recoilSpeed;    //后坐力增量
    public float replySpeed;   // 恢复到最小后座力的速度

    public Vector3 aimStartPoint = new Vector3(0, 0, 0); //开始瞄准的位置相对枪口坐标

    public bool allowContinuousShoot = false;    //是否连射 否则是单发射

    public float attackValue = 0;

}
