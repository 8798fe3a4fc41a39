// The host's part, which the Unity editor and engine play in the game: the board scene built in
// code with the game's own scripts, their fields set as the editor would set them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Board
{
    public AudioSource audioSource;
    public SoundManager soundManager;
    public SceneManagerScript sceneManager;
    public Waypoint[] squares = new Waypoint[12];
    public Waypoint[] boxes = new Waypoint[3];
    public PlayerCar4[] cars = new PlayerCar4[2];
    public List<string> events = new List<string>();
    private int turn;

    public Board()
    {
        SceneManager.LoadScene("Board");
        GameObject manager = new GameObject("Manager");
        audioSource = manager.AddComponent<AudioSource>();
        soundManager = manager.AddComponent<SoundManager>();
        foreach (FieldInfo field in typeof(SoundManager).GetFields())
        {
            if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(soundManager, new AudioClip(field.Name));
            }
        }
        audioSource.clip = soundManager.ambiente;
        sceneManager = manager.AddComponent<SceneManagerScript>();
        manager.AddComponent<GameController>();

        // The squares stand on a circle; a car passes an occupied square on its outer side.
        Transform path = new GameObject("Path").transform;
        for (int i = 0; i < squares.Length; i++)
        {
            double angle = i * Math.PI / 6;
            squares[i] = NewObject("Square" + i, path, OnCircle(angle, 6)).gameObject.AddComponent<Waypoint>();
            squares[i].playerOffsetPos1 = NewObject("Offset1", squares[i].transform, OnCircle(angle - 0.15, 7.5));
            squares[i].playerOffsetPos2 = NewObject("Offset2", squares[i].transform, OnCircle(angle + 0.15, 7.5));
        }

        // The boxes stand in a row inside the circle; the fifth child of each holds its fireworks.
        Transform boxStations = new GameObject("BoxStations").transform;
        for (int i = 0; i < boxes.Length; i++)
        {
            Vector3 position = new Vector3(2 * i - 2, 0, 0);
            boxes[i] = NewObject("Box" + i, boxStations, position).gameObject.AddComponent<Waypoint>();
            for (int child = 0; child < 5; child++)
            {
                NewObject("Part" + child, boxes[i].transform, position + new Vector3(0, 0, -1));
            }
            boxes[i].playerOffsetPos1 = boxes[i].transform.GetChild(0);
            boxes[i].playerOffsetPos2 = boxes[i].transform.GetChild(1);
            boxes[i].transform.GetChild(4).gameObject.AddComponent<ParticleSystem>();
        }

        string[] names = { "Red", "Blue" };
        for (int i = 0; i < cars.Length; i++)
        {
            string name = names[i];
            cars[i] = NewObject(name, null, squares[0].transform.position).gameObject.AddComponent<PlayerCar4>();
            NewObject("Body", cars[i].transform, squares[0].transform.position);
            NewObject("Light", cars[i].transform, squares[0].transform.position);
            cars[i].playerName = name;
            cars[i].pathHolder = path;
            cars[i].boxStationHolder = boxStations;
            cars[i].OnCallNextPlayer += () => events.Add(name + " OnCallNextPlayer");
            cars[i].OnPlayerFinishLap += () => events.Add(name + " OnPlayerFinishLap");
            cars[i].OnFinalResults += () => events.Add(name + " OnFinalResults");
        }
        EngineLoop.RunFrame();
    }

    /// <summary>
    /// The next car in turn moves by the spin's score, as the wheel would hand it on.
    /// </summary>
    public PlayerCar4 Spin(int score)
    {
        PlayerCar4 car = cars[turn++ % cars.Length];
        GameController._instance.score = score;
        car.MovePlayer(score);
        return car;
    }

    public void RunUntilIdle()
    {
        for (int frame = 0; frame < 100000 && EngineLoop.busy; frame++)
        {
            EngineLoop.RunFrame();
        }
    }

    /// <summary>
    /// The square or box where the car stands, or null while it is between them.
    /// </summary>
    public string Place(PlayerCar4 car)
    {
        int square = Array.FindIndex(squares, waypoint => waypoint.transform.position == car.transform.position);
        int box = Array.FindIndex(boxes, waypoint => waypoint.transform.position == car.transform.position);
        return square >= 0 ? "square " + square : box >= 0 ? "box " + box : null;
    }

    public static bool LightIsOn(PlayerCar4 car)
    {
        return car.transform.GetChild(1).gameObject.activeSelf;
    }

    private static Vector3 OnCircle(double angle, double radius)
    {
        return new Vector3((float)(radius * Math.Sin(angle)), 0, (float)(radius * Math.Cos(angle)));
    }

    private static Transform NewObject(string name, Transform parent, Vector3 position)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.position = position;
        if (parent != null)
        {
            gameObject.transform.SetParent(parent);
        }
        return gameObject.transform;
    }
}
