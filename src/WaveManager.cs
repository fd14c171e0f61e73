/*
 * Spawns ten authored enemy waves in turn from this object's position. Control passes through the
 * waveSpawning flag: SpawnWave clears it after placing its final enemy, Update then starts Waves,
 * and Waves waits until no Enemy remains before starting the next SpawnWave. camera.waveActive is
 * set while a wave is underway and cleared once its enemies are gone, so the camera follows the
 * player between waves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WaveManager : MonoBehaviour
{
    public List<EnemyScriptObj> wave1 = new List<EnemyScriptObj>();
    public List<EnemyScriptObj> wave2 = new List<EnemyScriptObj>();
    public List<EnemyScriptObj> wave3 = new List<EnemyScriptObj>();
    public List<EnemyScriptObj> wave4 = new List<EnemyScriptObj>();
    public List<EnemyScriptObj> wave5 = new List<EnemyScriptObj>();
    public List<EnemyScriptObj> wave6 = new List<EnemyScriptObj>();
    public List<EnemyScriptObj> wave7 = new List<EnemyScriptObj>();
    public List<EnemyScriptObj> wave8 = new List<EnemyScriptObj>();
    public List<EnemyScriptObj> wave9 = new List<EnemyScriptObj>();
    public List<EnemyScriptObj> wave10 = new List<EnemyScriptObj>();

    private List<List<EnemyScriptObj>> waves = new List<List<EnemyScriptObj>>();

    private int waveIndex = 0;
    bool waveSpawning;
    
    public GameObject enemyCopy;

    public Camera camera;

    public float timeBetweenEnemySpawns;
    public float timeBetweenWaveSpawns;


    [SerializeField] private GameObject winText;
    
    void Start()
    {
        // List order sets play order; waveIndex walks these ten entries.
        waves.Add(wave1);
        waves.Add(wave2);
        waves.Add(wave3);
        waves.Add(wave4);
        waves.Add(wave5);
        waves.Add(wave6);
        waves.Add(wave7);
        waves.Add(wave8);
        waves.Add(wave9);
        waves.Add(wave10);
    }

    void Update()
    {
        // Starts the next wave's coroutine once the last wave's enemies are all in; it waits until
        // no Enemy remains in the scene.
        if (waveSpawning == false)
        {
            waveSpawning = true;
            StartCoroutine(Waves());
        }
    }

    IEnumerator SpawnWave(List<EnemyScriptObj> wave)
    {
        camera.waveActive = true;
        // An empty wave clears waveSpawning at once, so the manager moves straight on to the next
        // wave.
        waveSpawning = wave.Count > 0;
        for (int i = 0; i < wave.Count; i++)
        {
            // The data is set on the template before each Instantiate, so every copy starts with
            // its own list entry.
            enemyCopy.GetComponentInChildren<Enemy>().enemyData = wave[i];
            Instantiate(enemyCopy, transform.position, Quaternion.identity);
            // Stays true until the last enemy is placed; with three entries it reads true, true,
            // false.
            waveSpawning = i < wave.Count - 1;
            
            yield return new WaitForSeconds(timeBetweenEnemySpawns);
        }

    }

    IEnumerator Waves()
    {
        while (FindObjectsByType<Enemy>(FindObjectsSortMode.None).Length != 0)
        {
            yield return null;
        }
        
        camera.waveActive = false;
        StartCoroutine(SpawnWave(waves[waveIndex]));
        waveIndex++;
        // waveIndex reaches the list count right after the tenth wave starts spawning, and Win is
        // then called.
        if (waveIndex == waves.Count)
        {
            Win();
        }
    }

    void Win()
    {
        SceneManager.LoadScene(3);
    }
}
