/*
 * Pools monster instances in a queue. Each new instance starts inactive and returns itself to the
 * queue through _disableAct whenever it is disabled. GetObj hands out the next inactive instance
 * and creates new ones when the queue runs dry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonsterPool : MonoBehaviour {

    const int monsterypos = 25;
    const int monsterbasesize = 55;
    const int monsterplussize = 1;
    public int initialcount = 10;
    public MonsterBase montserprefab;

    Queue<MonsterBase> pools = new Queue<MonsterBase>();

    public void Initial() {
        // Starts from the current queue size, so calling Initial again only tops the pool up to
        // initialcount.
        for (int i = pools.Count; i < initialcount; i++)
            MakeMonster();
    }

    void MakeMonster() {
        GameObject obj = Instantiate(montserprefab).gameObject;
        obj.SetActive(false);
        ControlObject.SetParent(transform, obj.transform, Vector3.one);
        MonsterBase mon = obj.GetComponent<MonsterBase>();
        mon._disableAct = () =>
        {
            pools.Enqueue(mon);
        };
        ChangeUIAnimation ani = obj.GetComponent<ChangeUIAnimation>();
        ani.image.transform.localPosition = new Vector2(0f, monsterypos + (mon.level * 0.5f));
        // Base 55 plus level; OnEnable's ScaleUp later replaces this size with one from GetScale.
        ani.image.GetComponent<RectTransform>().sizeDelta = new Vector2(monsterbasesize + mon.level, monsterbasesize + mon.level);
        pools.Enqueue(mon);

    }

    public MonsterBase GetObj(bool flag) {
        if (pools.Count <= 0)
            MakeMonster();
        MonsterBase m = pools.Dequeue();

        // Active entries are dropped here rather than handed out twice; they rejoin the queue when
        // they are disabled.
        while (m.gameObject.activeSelf)
        {
            if (pools.Count <= 0)
                MakeMonster();
            m = pools.Dequeue();
        }

        m.gameObject.SetActive(flag);

        return m;
    }
}
