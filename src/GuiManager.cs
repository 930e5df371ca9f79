/*
 * Runs the goal celebration and keeps the score as a state machine that advances once per frame.
 * Score adds a point, reports both scores to MainGame and sets state 1. Update then refreshes the
 * score texts, shows the goalscore image with a sound, grows it to full size, holds it for about a
 * second, shrinks it and hides it. When either score reaches MATCHENDSATSCORE it sends the final
 * scores and EndMatch to MainGame; otherwise it brings the ball back and returns to idle.
 * ResetGame zeroes both scores and resets the ball and both players.
 */
using UnityEngine;

public class GuiManager : MonoBehaviour {
		
		public GameObject MainGame;
		public GameObject Ball;
		public GameObject Player1;
		public GameObject Player2;
		public GameObject goalscore;
		public AudioClip goalsound;
		public tk2dTextMesh ScoreTextP1;
		public tk2dTextMesh ScoreTextP2;
		
		/// <summary>
		/// Starts at 0 by default, so Update does nothing until Score is called.
		/// </summary>
		private int state;
		private float timeelapsed; 
		private float goalscalex;
		private float goalscaley;
		
		private int scoreP1;
		private int scoreP2;
		
		public int MATCHENDSATSCORE = 5;
		
		void Start(){
			goalscore.SetActive(false);
		}

		void Update () {
			switch(state){
			case 0: //normal state
			{
				break;
			}
			case 1:  //init goal score GUI image
			{	
				ScoreTextP1.text = scoreP1.ToString();
				ScoreTextP2.text = scoreP2.ToString();

				goalscore.SetActive(true);
				goalscore.transform.localScale = new Vector3(0.1f,0.1f,1f);
				goalscalex=0.1f;
				goalscaley=0.1f;

				audio.PlayOneShot(goalsound);
				
				state=2;
				break;
			}
			case 2:     //animate goal score
			{
				// Grows by 0.1 per frame, not per second, so going from 0.1 to full size takes
				// about nine frames whatever the frame time.
				if(goalscalex<1f){
					goalscalex += 0.1f;
				}
				if(goalscaley<1f){
					goalscaley += 0.1f;
				}
				
				goalscore.transform.localScale = new Vector3(goalscalex,goalscaley,1f);
				if(goalscalex>=1f && goalscaley>=1f){
					state=3;
					timeelapsed = 0;
				}
				break;
			}
			case 3:   //wait a second
			{
				// Unlike the scale steps, the hold uses Time.deltaTime, so it lasts just over one
				// second of game time.
				timeelapsed+=Time.deltaTime;
				if(timeelapsed>1f){
					state = 4;
				}
				break;
			}
			case 4:    //hide goal score animation
			{
				if(goalscalex>0.1){
					goalscalex -= 0.1f;
				}
				if(goalscaley>0.1){
					goalscaley -= 0.1f;
				}
				goalscore.transform.localScale = new Vector3(goalscalex,goalscaley,0f);
				if(goalscalex<=0.1 && goalscaley<=0.1){
					state=5;
					timeelapsed = 0;
				}	
				break;
			}
			case 5:    //reset values and wait for new play
			{
				goalscore.SetActive(false);
				
				// Uses equality, so the match ends only when a score is exactly MATCHENDSATSCORE.
				// State stays 5 in this branch, so the block runs again each frame until ResetGame
				// sets state 0.
				if(scoreP1==MATCHENDSATSCORE || scoreP2==MATCHENDSATSCORE){
					MainGame.SendMessage("SetScorePlayer1", scoreP1);
					MainGame.SendMessage("SetScorePlayer2", scoreP2);
					MainGame.SendMessage("EndMatch");
				}else{
					Ball.SetActive(true);
					Ball.SendMessage("Reset");
					state=0;
				}
				break;
			}
			} 
		}
		
		public void ResetGame(){
			state=0;
			scoreP1=0;
			scoreP2=0;
			ScoreTextP1.text = scoreP1.ToString();
			ScoreTextP2.text = scoreP2.ToString();

			goalscore.SetActive(false);
			
			Ball.SetActive(true);
			Ball.SendMessage("Reset");
			Player1.SendMessage("Reset");
			Player2.SendMessage("Reset");
		}

		/// <summary>
		/// Any value other than 1 counts as a point for player 2. Calling this during an animation
		/// sets state 1 and restarts the display.
		/// </summary>
		public void Score(int player){
			if(player==1){
				scoreP1++;
			}else{
				scoreP2++;
			}

			MainGame.SendMessage("SetScorePlayer1", scoreP1);
			MainGame.SendMessage("SetScorePlayer2", scoreP2);

			state=1;
		}
}
