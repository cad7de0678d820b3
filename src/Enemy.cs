using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Отвечает за логику поведения врага
/// 
/// </summary>
public class Enemy : MonoBehaviour
{
    // Mesh агента, частицы поглощения
    public GameObject particles;
    /// <summary>
    /// Set false on the first die() call, so later calls such as repeated spike hits do nothing.
    /// </summary>
    private bool alive = true;
    // Происходит движение
    private bool follow = true;
    public bool Walking = true;

    // Компоненты, разная скорость в разных ситуациях, вектора
    private NavMeshAgent a;
    private Transform t;
    private Transform thisTransform;
    private float StartAccel;
    private float speed = 4.5f;
    private float enemySee;
    private float toSpeed;
    private float agression;

    // Переменная таймера ожидания
    private float wt;

    // Вектора
    private Vector3[] vectors = {new Vector3(2, 0, 0), new Vector3(-2, 0, 0), new Vector3(0, 0, 2),
        new Vector3(0, 0, -2), new Vector3(2, 0, -2), new Vector3(2, 0, 2), new Vector3(-2, 0, 2),
        new Vector3(-2, 0, -2)};

    // Луч и его столкновения
    Ray r;
    RaycastHit rh;     
    
    // Прекратить преследование / не убивать (Уже есть для блоков везде/)
    void stop()
    {
        // On player death the chase stops, but Walking stays true so the 2 s wandering goes on.
        follow = false;
        Walking = true;
    }
    
    // Подписка на события
    private void OnEnable()
    {
        Player.died += stop;
    }

    private void OnDisable()
    {
        Player.died -= stop;
    }
    
    // Убить
    public void die()
    {
        // Условие для двойного убийства
        if (alive)
        {
            alive = false;

            // Создать партикл, заложить его на врага и позже уничтожить врага
            var enemyPatricles = GetComponentInChildren<ParticleSystem>();  
            Instantiate(particles, transform.position, particles.transform.rotation);
            // Detached before the enemy is deactivated so the particles already emitted stay in
            // the scene. Emission is switched off so no new ones appear.
            enemyPatricles.transform.parent = null;

            var emission = enemyPatricles.emission;
            emission.enabled = false;
            // Deactivation also runs OnDisable, which removes the Player.died subscription.
            gameObject.SetActive(false);
        }
    }

    // Проверка, врезался ли враг в кактус
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Spike")
        {
            die();
        }
    }

    // Дефолтные переменные
    private void Start()
    {
        a = GetComponent<NavMeshAgent>(); 
        t = GameObject.FindGameObjectWithTag("Player").transform;
        thisTransform = transform;
        // Stored so the chase can restore it after wandering sets acceleration to 1.
        StartAccel = a.acceleration;
        // Replaces the 4.5 field default on every start.
        speed = Menu.EnemySpeed;              
    }

    // Логика поведения
    private void Update()
    {
        // Лучь см. врага
        r = new Ray(thisTransform.position, t.position - thisTransform.position);

        // Если луч попал на игрока
        if (Physics.Raycast(r, out rh, 6) && follow && rh.collider.tag == "Player")
        {
            // Включить таймер преследования
            enemySee += Time.deltaTime;
            
            // Если таймер больше 0.3
            if (enemySee > 0.3f)
            {
                // Восстановить ускорение на место
                a.acceleration = StartAccel;

                // Преследовать игрока
                a.SetDestination(t.position);

                // Ускорение агрессии со временем
                if(agression < 2)
                agression += enemySee * Time.deltaTime;

                // Скорость прям зависит от дистанции
                toSpeed = speed / Vector3.Distance(thisTransform.position, t.position) + agression;

                // toSpeed is speed divided by distance plus aggression. Speed 4.5 at 3 units with
                // aggression 1 gives 2.5, so the enemy gets faster as it closes in. The lerp rate
                // also rises with aggression: 9 * deltaTime at aggression 1.
                a.speed = Mathf.Lerp(a.speed, toSpeed, Time.deltaTime * (agression + 8));
            }

            // Таймер ожидания 0
            wt = 0;
        }
        else
        {
            // Таймер преследования со временем уменьшается
            if (enemySee > 0) enemySee -= Time.deltaTime;

            // Таймер агрессии уменьшается, после потери зрения на игроке
            if (agression > 0) agression -= Time.deltaTime * 0.5f;

            // Плюсуем к общему времени мин времени
            wt += Time.deltaTime;

            // Проверка, можно ли ждать
            if (wt > 2 && Walking)
            {
                // Замедлить
                a.acceleration = 1;
                // Reached after 2 s out of sight. The enemy creeps slowly towards a free
                // neighbouring point, and the timer restarts, so a new point is picked every 2 s.
                a.speed = 0.25f;

                // Ждать со стороны градуса. Вектора
                a.SetDestination(thisTransform.position + GetWaitingPosition());

                // Таймер сбросить
                wt = 0;
                // Cleared so a new chase again needs the sighting time to build past 0.3 s.
                enemySee = 0;
            }
        }
    }

    // Метод получения вектора для ожидания
    private Vector3 GetWaitingPosition()
    {
        // Конкретные доступные вектора
        ArrayList index = new ArrayList();

        // Добавить в список доступных точек в зависимости его, в зависимости ограничен ли он или нет этой точкой
        for (int i = 0; i < vectors.Length; i++)
        {
            // Keeps only directions with no collider within 1 unit. The offset that is returned is
            // 2 units along each axis.
            if (!(Physics.Raycast(thisTransform.position, vectors[i], 1)))
            {
                index.Add(i);
            }
        }

        // Если доступные вектора есть
        if (index.Count > 0)
        {
            // ArrayList holds boxed ints, hence the cast back to int.
            return vectors[(int) index[Random.Range(0, index.Count)]];
        }

        // Если их нет, то возвратить рандомный вектор
        return vectors[Random.Range(0, vectors.Length)];
    }
}
