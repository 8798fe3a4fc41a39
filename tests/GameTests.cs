/*
 * Each test drives the board built in code: it spins or sets occupied flags, runs the frame loop
 * until no routine is busy, and then checks places, flags, the clips the audio source recorded and
 * the events the cars raised. Squares are numbered round the circle from square 0, where both cars
 * start.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's frame loop, the scenes and the script instances are static, as in Unity.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit builds a new board for each test. Its constructor loads the Board scene in single
    /// mode, which clears the scenes the last test left, and the new GameController's Awake
    /// replaces the static instance.
    /// </summary>
    private Board board = new Board();

    private int Played(AudioClip clip)
    {
        return board.audioSource.played.Count(played => played == clip);
    }

    private void SpinAndRun(params int[] scores)
    {
        foreach (int score in scores)
        {
            // Each spin runs to idle before the next one, so each turn ends before the next
            // starts.
            board.Spin(score);
            board.RunUntilIdle();
        }
    }

    private void AssertParked(PlayerCar4 car, int box)
    {
        Assert.Equal("box " + box, board.Place(car));
        Assert.True(board.boxes[box].isOcupied);
        Assert.Equal(car.playerName, board.boxes[box].GetPlayerName());
        Assert.True(board.boxes[box].transform.GetChild(4).GetComponent<ParticleSystem>().isPlaying);
        Assert.Contains(car.playerName + " OnPlayerFinishLap", board.events);
    }

    [Fact]
    public void TurnOnAFreeRoadDrivesTheScoreAndClaimsTheSquare()
    {
        PlayerCar4 red = board.Spin(3);
        Assert.True(Board.LightIsOn(red));
        board.RunUntilIdle();

        Assert.Equal("square 3", board.Place(red));
        Assert.True(board.squares[3].isOcupied);
        Assert.Equal(3, Played(board.soundManager.playerMotor));
        Assert.NotEqual(0, red.transform.eulerAngles.y);
        Assert.False(Board.LightIsOn(red));
        Assert.Equal(new[] { "Red OnCallNextPlayer" }, board.events);
    }

    [Fact]
    public void TurnPastAnOccupiedSquareSidestepsAndEndsOnTheFarthestFreeSquare()
    {
        // Red ends on square 3. Blue's 4 from square 0 passes it to reach square 4, and the motor
        // count of 8 includes Red's 3.
        SpinAndRun(3, 4);

        Assert.Equal("square 4", board.Place(board.cars[1]));
        Assert.True(board.squares[4].isOcupied);
        Assert.Equal(1, Played(board.soundManager.playerPowerUp));
        Assert.Equal(8, Played(board.soundManager.playerMotor));
    }

    [Fact]
    public void BlockedTurnStaysAndCallsTheNextPlayerAfterHalfASecond()
    {
        board.squares[1].isOcupied = true;
        board.squares[2].isOcupied = true;
        PlayerCar4 red = board.Spin(2);
        // 20 frames of 0.02 s make 0.4 s, which is short of the half second, so the light is still
        // on and no event has been raised yet.
        for (int frame = 0; frame < 20; frame++)
        {
            EngineLoop.RunFrame();
        }
        Assert.True(Board.LightIsOn(red));
        Assert.Empty(board.events);
        board.RunUntilIdle();

        Assert.Equal("square 0", board.Place(red));
        Assert.False(Board.LightIsOn(red));
        Assert.Equal(new[] { "Red OnCallNextPlayer" }, board.events);
        Assert.Equal(0, Played(board.soundManager.playerMotor));
    }

    [Fact]
    public void LapFinishedInATurnParksInTheFirstBoxAndStopsTheTurn()
    {
        // With 12 squares, a score of 12 from square 0 brings Red round to it again, completing
        // the lap.
        SpinAndRun(12);
        PlayerCar4 red = board.cars[0];

        AssertParked(red, 0);
        Assert.Equal(1, Played(board.soundManager.playerDiaClip));
        Assert.Equal(1, Played(board.soundManager.winLevel));
        Assert.False(Board.LightIsOn(red));
        Assert.Contains("Red OnCallNextPlayer", board.events);
        Assert.False(board.squares[0].isOcupied);
    }

    [Fact]
    public void FinishLapAndParkDrivesOnUntilTheLapIsCompleteThenRaisesFinalResults()
    {
        SpinAndRun(3);
        PlayerCar4 red = board.cars[0];
        GameController._instance.StartCoroutine(red.FinishLapAndPark());
        board.RunUntilIdle();

        AssertParked(red, 0);
        Assert.Equal("Red OnFinalResults", board.events.Last());
    }

    [Fact]
    public void SceneManagerLoadsGameStartOnWakeAndLoadsAndUnloadsScenes()
    {
        Assert.Equal(new[] { "Board", "GameStart" }, SceneManager.loadedScenes);
        board.sceneManager.LoadScene("Results");
        Assert.Equal(new[] { "Results" }, SceneManager.loadedScenes);
        board.sceneManager.Unload("Results");
        Assert.Empty(SceneManager.loadedScenes);
    }

    [Fact]
    public void SoundManagerPlaysTheAmbientThenOneShotsOverIt()
    {
        board.soundManager.PlayAudio(board.soundManager.newLevel, 0.5f);
        board.soundManager.PlayButtonAudio();

        Assert.Equal(new[] { "ambiente", "newLevel", "buttonAudioClip" }, board.audioSource.played.Select(clip => clip.name));
    }

    [Fact]
    public void SquareLeftIsReleasedAndSquareReachedClaimedButNotAtTheStart()
    {
        // Red goes to square 1 and Blue to square 2; then Red's 2 passes Blue to square 3,
        // releasing square 1.
        SpinAndRun(1, 2);
        Assert.True(board.squares[1].isOcupied);
        Assert.True(board.squares[2].isOcupied);

        SpinAndRun(2);
        Assert.False(board.squares[1].isOcupied);
        Assert.True(board.squares[3].isOcupied);
    }

    [Fact]
    public void WithTwoOccupiedSquaresInReachTheCarEndsOnTheFarthestFreeOne()
    {
        board.squares[2].isOcupied = true;
        board.squares[4].isOcupied = true;
        board.squares[5].isOcupied = true;
        // Squares 1 to 5 are in reach, and only 1 and 3 are free, so the car is expected on 3.
        SpinAndRun(5);

        Assert.Equal("square 3", board.Place(board.cars[0]));
        Assert.True(board.squares[3].isOcupied);
    }

    [Fact]
    public void SecondCarToFinishParksInTheNextFreeBox()
    {
        SpinAndRun(12, 12);

        AssertParked(board.cars[1], 1);
    }

    [Fact]
    public void ParkedCarRaisesFinalResultsAtOnce()
    {
        SpinAndRun(12);
        // No frame is run here: StartCoroutine resumes the routine at once, so a car that is
        // already parked raises the event within the same call.
        GameController._instance.StartCoroutine(board.cars[0].FinishLapAndPark());

        Assert.Equal("Red OnFinalResults", board.events.Last());
    }

    [Fact]
    public void SceneAlreadyLoadedIsNotLoadedTwiceAndOneNotLoadedIsNotUnloaded()
    {
        // The stub's additive load would list GameStart twice, and its unload throws for a scene
        // that is not loaded, so this passes only if the script skips both calls.
        board.sceneManager.LoadSceneAditive("GameStart");
        board.sceneManager.Unload("Results");

        Assert.Equal(new[] { "Board", "GameStart" }, SceneManager.loadedScenes);
    }

    [Fact]
    public void LapCompletedOnTheLastStepOfAPassingTurnParksTheCar()
    {
        // Red goes to 9 and Blue to 10; Red's 3 then passes Blue on 10 and completes the lap on
        // its third step, at square 0.
        SpinAndRun(9, 10, 3);

        AssertParked(board.cars[0], 0);
    }

    [Fact]
    public void LapCompletedWhileHoppingLeavesTheSquareAheadToItsCar()
    {
        // Red is on 10 and Blue on 11, with square 1 marked taken; Red's 4 passes 11 and reaches 0
        // to finish the lap, and square 1 must stay occupied.
        SpinAndRun(10, 11);
        board.squares[1].isOcupied = true;
        SpinAndRun(4);

        AssertParked(board.cars[0], 0);
        Assert.True(board.squares[1].isOcupied);
    }
}
