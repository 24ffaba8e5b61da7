/*
 * Checks score, kill feed, chat, scoreboard and wave notices in a match from StartOnlineMatch,
 * with the remote "Bot" acting through instantiated characters, RPCs and serialized state. Results
 * are read from ScoreManager, the local ScoreCounter, and the NetworkMsgVisualizer panels that
 * Panel finds by name. They are also read from NetworkScoreManager's rows and
 * NotificationsManager. BotCharacter spawns a Trooper for Bot and sets it up, buffered, for all
 * clients, and steps two frames so that it exists before anything kills it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Score, kill feed, chat, scoreboard, notifications (online, with a second client "Bot").
    public class ScoreTests : OnlineTest
    {
        /// <summary>Bot's character, as its client spawns and sets it up (team 0). Returns its view id.</summary>
        static int BotCharacter(PhotonRemoteClient bot)
        {
            int view = bot.Instantiate("Trooper", new Vector3(5f, 0f, 0f), Quaternion.identity);
            // The third argument puts the character on team 0.
            bot.Rpc(view, "SetCharacterRPC", PhotonTargets.AllBuffered, true, bot.player.ID, 0, 0);
            Engine.Step(2);
            return view;
        }

        static Transform Panel(string name)
        {
            // Transform.Find only searches below the visualizer, by name or path.
            return Object.FindObjectOfType<NetworkMsgVisualizer>().transform.Find(name);
        }

        [Fact]
        public void FraggingAnotherPlayerScoresAndShowsInTheKillFeed()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            Press("RespawnButton");
            int botCharacter = BotCharacter(bot);

            // This client's ID is given as the killer, so the frag is credited here.
            bot.Rpc(botCharacter, "CharacterDeath", PhotonTargets.All, PhotonNetwork.player.ID);
            Engine.Step(2);

            // One frag gives 2000 points.
            Assert.Equal(2000, ScoreManager.GetScore());
            Assert.Equal("2000", Find<Text>("MainScoreText").text);
            Assert.Equal(new[] { 2000, 1, 0 }, new[] { PlayerSpawner.myScoreCounter.score, PlayerSpawner.myScoreCounter.kills, PlayerSpawner.myScoreCounter.deaths });
            // The player's Photon score counts frags, so it is 1 while the points are 2000.
            Assert.Equal(1, PhotonNetwork.player.GetScore());
            KillMessage line = Assert.Single(Panel("KillFeed").GetComponentsInChildren<KillMessage>());
            Assert.Equal(new[] { "Ace", "Bot" }, new[] { line.killerText.text, line.killedText.text });
            Assert.Equal(line.allyColor, line.killerText.color);
            Assert.Equal(line.enemyColor, line.killedText.color);

            // The line fades after its life time.
            RunSeconds(3.1f);
            // After 3.1 seconds the line's life is over, and it is switched off, so the
            // active-only search finds nothing.
            Assert.Empty(Panel("KillFeed").GetComponentsInChildren<KillMessage>());
            AssertNoErrors();
        }

        [Fact]
        public void KillingASurviveEnemyScoresItsRewardOnceAndAnotherPlayersKillScoresNothingHere()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            Press("RespawnButton");
            CharacterStats enemy = EnemyAt(Vector3.zero);
            // The reward is read before the kill, from the enemy's own value.
            int reward = enemy.GetRewardScore();

            Kill(enemy, 2);
            Assert.Equal(new[] { reward, reward, 1 }, new[] { ScoreManager.GetScore(), PlayerSpawner.myScoreCounter.score, PlayerSpawner.myScoreCounter.kills });

            // Bot's shot kills the next one: the points are his, not this client's.
            enemy = EnemyAt(Vector3.zero);
            // Bot's ID is given as the attacker, so the kill is credited to Bot.
            enemy.TakeDamage(Bullet.DamageType.Ballistic, 100000f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, bot.player.ID);
            Engine.Step(2);
            // The values are the same as after the first kill, so the first reward was counted
            // once and Bot's kill added nothing here.
            Assert.Equal(new[] { reward, reward, 1 }, new[] { ScoreManager.GetScore(), PlayerSpawner.myScoreCounter.score, PlayerSpawner.myScoreCounter.kills });
            AssertNoErrors();
        }

        [Fact]
        public void ADeathmatchRunsUntilTheLeaderReachesTheFragLimit()
        {
            PhotonRemoteClient bot = StartOnlineMatch("1", "DirectorPVP");
            Press("RespawnButton");
            Director director = ObjectFinder.GetDirector();

            // A room of four: the limit is 4 × 2 = 8 frags.
            for (int frag = 1; frag <= 8; frag++)
            {
                Assert.False(director.GameOver);
                // Each frag needs a new character for Bot, because the previous one has died.
                bot.Rpc(BotCharacter(bot), "CharacterDeath", PhotonTargets.All, PhotonNetwork.player.ID);
                Engine.Step(2);
            }
            Assert.True(director.GameOver);
            Assert.Equal(8, PlayerSpawner.myScoreCounter.kills);
            // The game-over RPC carries this client's team ID.
            Assert.Contains("GameOverRPC(True, " + PlayerSpawner.TeamId + ")", bot.received);
            AssertNoErrors();
        }

        [Fact]
        public void BeingFraggedCountsADeathAndTheEnvironmentIsNamedAI()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            Press("RespawnButton", 2);
            PhotonView mine = PlayerSpawner.myActivePlayer.GetPhotonView();

            // The death is sent through this client's own view with -777 as the killer; the feed
            // shows that killer as "AI".
            mine.RPC("CharacterDeath", PhotonTargets.All, -777);
            Engine.Step(2);

            // Being killed adds one death and takes no points.
            Assert.Equal(new[] { 0, 0, 1 }, new[] { PlayerSpawner.myScoreCounter.score, PlayerSpawner.myScoreCounter.kills, PlayerSpawner.myScoreCounter.deaths });
            KillMessage line = Assert.Single(Panel("KillFeed").GetComponentsInChildren<KillMessage>());
            Assert.Equal(new[] { "AI", "Ace" }, new[] { line.killerText.text, line.killedText.text });
            Assert.Equal(line.neutralColor, line.killerText.color);
            // All-targets means Bot also gets the death.
            Assert.Contains("CharacterDeath(-777)", bot.received);
            AssertNoErrors();
        }

        [Fact]
        public void AQuickChatButtonShowsItsLineHereAndToTheOthersAndTheirsShowWithTheirName()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            PlayerSpawner spawner = Object.FindObjectOfType<PlayerSpawner>();
            Press("RespawnButton", 5);

            Press("ChatAttackButton", 1);
            ChatMessage line = Assert.Single(Panel("Chat").GetComponentsInChildren<ChatMessage>());
            Assert.Equal(new[] { "Ace", "ATTACK!" }, new[] { line.senderNameText.text, line.messageText.text });
            Assert.Equal(line.allyColor, line.senderNameText.color);
            Assert.Equal(line.messageIconAttack, line.messageImage.sprite);
            // Bot gets exactly one chat RPC, with this client's actor number 2 first.
            Assert.Equal(new[] { "ChatRPC(2, 0, 2)" }, bot.received.Where(r => r.StartsWith("ChatRPC")));

            // Bot's message, on another team: its nickname in the enemy colour. Lines go back to the pool after their time.
            RunSeconds(3.1f);
            Assert.Empty(Panel("Chat").GetComponentsInChildren<ChatMessage>());
            // Bot's message is sent to the spawner's view, as a real client's would be.
            bot.Rpc(spawner.photonView.viewID, "ChatRPC", PhotonTargets.Others, bot.player.ID, 1, (int)ChatMessage.ChatMessageType.Help);
            Engine.Step(2);
            line = Assert.Single(Panel("Chat").GetComponentsInChildren<ChatMessage>());
            Assert.Equal(new[] { "Bot", "NEED HELP!" }, new[] { line.senderNameText.text, line.messageText.text });
            Assert.Equal(line.enemyColor, line.senderNameText.color);
            AssertNoErrors();
        }

        [Fact]
        public void TheScoreboardListsEveryPlayersCounterByScoreWithTheOwnRowHighlighted()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            int botCounter = bot.Instantiate("ScoreCounter", Vector3.zero, Quaternion.identity);
            // Bot's counter is set up with team 0 and the name "Bot", and buffered for later
            // joiners.
            bot.Rpc(botCounter, "SetScoreCounterRPC", PhotonTargets.OthersBuffered, 3, bot.player.ID, 0, "Bot");
            // Bot's state gives score 500, 4 kills and 1 death, which appear in the first row.
            bot.Serialize(botCounter, 3, 500, 4, 1);
            Engine.Step(2);

            ScoreRow[] rows = Object.FindObjectOfType<NetworkScoreManager>().scoreRows;
            // Two counters fill two rows, and the third row stays off.
            Assert.Equal(new[] { true, true, false }, rows.Take(3).Select(r => r.gameObject.activeSelf));
            Assert.Equal(new[] { "1", "Bot", "500", "4", "1", "4" },
                new[] { rows[0].positionText.text, rows[0].nameText.text, rows[0].scoreText.text, rows[0].killsText.text, rows[0].deathsText.text, rows[0].rankText.text });
            // Bot's 500 beats Ace's 0, so Ace is second.
            Assert.Equal(new[] { "2", "Ace", "0" }, new[] { rows[1].positionText.text, rows[1].nameText.text, rows[1].scoreText.text });
            Assert.Equal(rows[0].regularColor, rows[0].backgroundImage.color);
            // Only the row for this client's counter uses the highlighted colour.
            Assert.Equal(rows[1].highlightedColor, rows[1].backgroundImage.color);

            // Own points go out with the counter's state; Bot leaving takes its row away.
            PlayerSpawner.myScoreCounter.AddScore(700);
            Engine.Step(5);
            // Field 1 of the counter's state, as Bot receives it, is the score.
            Assert.Equal(700, bot.serialized[PlayerSpawner.myScoreCounter.photonView.viewID][1]);
            Assert.Equal(new[] { "Ace", "Bot" }, rows.Take(2).Select(r => r.nameText.text));
            bot.Leave();
            Engine.Step(2);
            // Bot's leaving switches off the second row, and only Ace's row remains.
            Assert.Equal(new[] { true, false }, rows.Take(2).Select(r => r.gameObject.activeSelf));
            AssertNoErrors();
        }

        [Fact]
        public void AClientThatIsNotMasterShowsTheWavesTheMasterAnnounces()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            // Handing mastership to Bot makes this client one that only receives wave
            // announcements.
            Object.FindObjectOfType<PlayerSpawner>().GiveAwayLC();
            Engine.Step(2);
            NotificationsManager notifications = Object.FindObjectOfType<NotificationsManager>();
            // The count is taken first, because other notices may already be showing.
            int before = notifications.notificationsRowsPanel.GetComponentsInChildren<NotificationPanel>().Length;

            // AllViaServer sends the RPC through the server, so Bot's wave 3 arrives here as it
            // would from a real master.
            bot.Rpc(ObjectFinder.GetDirector().photonView.viewID, "DisplayNewWaweRPC", PhotonTargets.AllViaServer, 3, 10, false);
            Engine.Step(2);

            NotificationPanel[] panels = notifications.notificationsRowsPanel.GetComponentsInChildren<NotificationPanel>();
            Assert.Equal(before + 1, panels.Length);
            // The newest panel is the wave notice.
            Assert.StartsWith("NotificationWave", panels.Last().name);
            AssertNoErrors();
        }
    }
}
