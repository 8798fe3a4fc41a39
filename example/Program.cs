// The start: builds the board and takes its arguments left to right, printing the board after each.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Each argument is acted on and the frame loop then runs until no routine is busy, so every
// printout shows where the step ended; an argument that is not understood prints the usage and is
// skipped.
Board board = new Board();
// This counts the sounds already printed, so each printout lists only the clips played since the
// last one.
int heard = 0;
foreach (string arg in args)
{
    Console.WriteLine("> " + arg);
    int score;
    if (int.TryParse(arg, out score))
    {
        board.Spin(score);
    }
    else if (arg == "finish")
    {
        foreach (PlayerCar4 car in board.cars)
        {
            // Each car's routine runs to idle before the next one starts, so the cars finish one
            // after another, not together.
            GameController._instance.StartCoroutine(car.FinishLapAndPark());
            board.RunUntilIdle();
        }
    }
    else if (arg.StartsWith("load:"))
    {
        board.sceneManager.LoadScene(arg.Substring(5));
    }
    else if (arg.StartsWith("add:"))
    {
        board.sceneManager.LoadSceneAditive(arg.Substring(4));
    }
    else if (arg.StartsWith("unload:"))
    {
        board.sceneManager.Unload(arg.Substring(7));
    }
    else if (arg == "button")
    {
        board.soundManager.PlayButtonAudio();
    }
    else
    {
        Console.WriteLine("usage: a spin's score (a number), finish, load:NAME, add:NAME, unload:NAME or button");
        continue;
    }
    board.RunUntilIdle();

    foreach (PlayerCar4 car in board.cars)
    {
        Console.WriteLine("{0}: {1} {2} light {3}", car.playerName, board.Place(car), car.transform.position, Board.LightIsOn(car) ? "on" : "off");
    }
    Console.WriteLine("sounds: " + string.Join(" ", board.audioSource.played.Skip(heard).Select(clip => clip.name)));
    heard = board.audioSource.played.Count;
    Console.WriteLine("events: " + string.Join(", ", board.events));
    // The list is cleared so that each printout shows only the events raised by this argument.
    board.events.Clear();
    Console.WriteLine("boxes: " + string.Join(", ", board.boxes.Select(box => "[" + box.GetPlayerName() + (box.transform.GetChild(4).GetComponent<ParticleSystem>().isPlaying ? " fireworks" : "") + "]")));
    Console.WriteLine("scenes: " + string.Join(", ", SceneManager.loadedScenes));
}
