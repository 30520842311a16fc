/*
 * Player character that pairs a Box2D dynamic body with an animated SFML sprite cut from an 8x4
 * spritesheet. Each Update resets run animations to idle, tests a sprite-derived collisionRect
 * against the Map's ground, spike, finish and rope rectangles, then applies jumps and movement
 * from InputManager keys and copies the body position back to the sprite. The body works in
 * metres: pixel values are divided by Game.worldScale going in and multiplied coming out. Flags
 * such as isGrounded, canDoubleJump and isAttachedToRope carry results between these steps, so
 * CheckCollisions must run before PlayerMovement in the same frame.
 */
using Box2D.NetStandard.Collision.Shapes;
using Box2D.NetStandard.Dynamics.Bodies;
using Box2D.NetStandard.Dynamics.Fixtures;
using Microsoft.VisualBasic;
using SFML.Audio;
using SFML.Graphics;
using SFML.System;
using SFML.Window;
using System.Numerics;

namespace QuateRo
{
    internal class Player : GameObject
    {
        /// <summary>
        /// Cleared at the start of every CheckCollisions and set again only if collisionRect
        /// touches a ground rectangle.
        /// </summary>
        private bool isGrounded = false;

        /// <summary>
        /// Re-armed on every ground contact and spent by the double jump in Jump.
        /// </summary>
        private bool canDoubleJump = false;

        /// <summary>
        /// Becomes true once a W or Space key-up is seen while airborne, so the key press that made
        /// the first jump cannot also trigger the double jump.
        /// </summary>
        private bool firstJumpDone = false;

        /// <summary>
        /// Set on any jump key release and cleared by every jump, so jumping off a rope needs a
        /// fresh press after attaching.
        /// </summary>
        private bool canJumpOnRope = false;

        /// <summary>
        /// Reflects only the current frame: set when standing on a NoIceGroundRects area and reset
        /// at the end of each movement pass.
        /// </summary>
        private bool notOnIceGround = false;

        /// <summary>
        /// Set when A or D is released; on the next frame on non-ice ground the horizontal velocity
        /// is zeroed and the flag is cleared, so the player stops instead of sliding.
        /// </summary>
        private bool ignoreFriction = false;

        private bool isAttachedToRope = false;

        /// <summary>
        /// After a rope jump this blocks CheckRopeCollision from reattaching until detachRopeTimer
        /// passes 0.3 seconds.
        /// </summary>
        private bool detachRope = false;

        private float detachRopeTimer = 0f;

        public Sprite animatedSprite { get; set; }

        /// <summary>
        /// Pixel-space box around the sprite, made playerGroundCollisionOverlap pixels taller so
        /// ground just below the feet counts as contact.
        /// </summary>
        public IntRect collisionRect { get; private set; }

        public float startingPointX { get; private set; }
        public float startingPointY { get; private set; }

        private readonly float animationSpeed = 8f;

        /// <summary>
        /// Frames per spritesheet row, indexed by the AnimationType ordinal.
        /// </summary>
        private readonly int[] animationTypeFramesCount = new int[] { 8, 8, 8, 8 };

        private AnimationType currentAnimation = AnimationType.IdleRight;

        private const int playerGroundCollisionOverlap = 5;

        /// <summary>
        /// Negative values push upward, because body positions map straight to screen pixels where
        /// Y grows downward.
        /// </summary>
        private const float normalJumpForce = -5f;

        private const float doubleJumpForce = -7f;

        /// <summary>
        /// Also reused as the leftward force while on ice or airborne.
        /// </summary>
        private const float ropeJumpForce = -20f;

        /// <summary>
        /// Serves both as the horizontal speed cap and, while on a rope, as the push force.
        /// </summary>
        private const float moveSpeed = 2f;

        private FloatRect bounds;

        private BodyDef playerBodyDef = new BodyDef();
        
        private PolygonShape playerDynamicBox = new PolygonShape();
        
        private FixtureDef playerFixtureDef = new FixtureDef();

        public Body playerBody { get; set; }

        private const int PLAYER_TILING_X = 8;
        private const int PLAYER_TILING_Y = 4;

        /// <summary>
        /// Grows by deltaTime * 8, so frames advance eight per second; after 1.3 s it is 10.4,
        /// giving frame 10 % 8 = 2.
        /// </summary>
        private float animationTimeIndex;

        public Player() 
        {
            // Creates the physics body, so Game.world must already exist when a Player is
            // constructed.
            Initialize();
        }

        public override void Draw(RenderWindow window)
        {
            // Picks the current frame before drawing.
            DoSpriteAnimation();
            window.Draw(animatedSprite);
        }

        public override void Initialize()
        {
            startingPointX = 30f;
            startingPointY = 550f;

            AssetManager.LoadTexture("player", ".\\Assets\\ClimberSpritesheet.png");

            animatedSprite = new Sprite(AssetManager.Textures["player"]);
            animatedSprite.Scale = new Vector2f(3f, 3f);
            // Cuts a single cell of the 8x4 grid; later frames move this rect without changing its
            // size.
            animatedSprite.TextureRect = new IntRect(
                animatedSprite.TextureRect.Left,
                animatedSprite.TextureRect.Top,
                animatedSprite.TextureRect.Width / PLAYER_TILING_X,
                animatedSprite.TextureRect.Height / PLAYER_TILING_Y);
            // Centring the origin makes the sprite position match the body position, which Box2D
            // keeps at the box centre.
            animatedSprite.Origin = new Vector2f(animatedSprite.TextureRect.Width / 2, animatedSprite.TextureRect.Height / 2);


            playerBodyDef.type = BodyType.Dynamic;
            // Stops the box from tipping over on collisions.
            playerBodyDef.fixedRotation = true;
            playerBodyDef.position = new System.Numerics.Vector2(startingPointX / Game.worldScale, startingPointY / Game.worldScale);
            playerBody = Game.world.CreateBody(playerBodyDef);

            // SetAsBox takes half-extents, so the frame size is scaled by 3, halved and converted
            // to metres to match the drawn sprite.
            playerDynamicBox.SetAsBox(animatedSprite.TextureRect.Width * animatedSprite.Scale.X / 2 / Game.worldScale, animatedSprite.TextureRect.Height * animatedSprite.Scale.Y / 2 / Game.worldScale);

            playerFixtureDef.shape = playerDynamicBox;
            playerFixtureDef.density = 1f;
            playerFixtureDef.friction = 0.05f;

            playerBody.CreateFixture(playerFixtureDef);

            // Stays empty until the first CheckCollisions.
            collisionRect = new IntRect();

            AssetManager.LoadSound("death", ".\\Assets\\audio\\death.wav");
            AssetManager.LoadSound("jump", ".\\Assets\\audio\\jump.wav");
            AssetManager.LoadSound("win", ".\\Assets\\audio\\win.wav");
        }

        public override void Update(float deltaTime)
        { 
            // Running animations fall back to idle every frame and stay running only while A or D
            // sets them again below.
            OrientationAwareRunToIdle();

            CheckCollisions();

            PlayerMovement(deltaTime);

            animationTimeIndex += deltaTime * animationSpeed;

            // The sprite follows the body; next frame's collisionRect is built from this position.
            animatedSprite.Position = new Vector2f(playerBody.Position.X * Game.worldScale, playerBody.Position.Y * Game.worldScale);
            InputManager.Instance.Update();

            // The timer runs every frame, so detachRope also resets at each 0.3 s mark, not only
            // 0.3 s after a jump.
            detachRopeTimer += deltaTime;
            if(detachRopeTimer > 0.3f)
            {
                detachRope = false;
                detachRopeTimer = 0f;
            }
        }

        private void PlayerMovement(float deltaTime)
        {
            UpdateBoolsBeforeMovement();

            Jump();

            // Three modes: non-ice ground sets speed directly, ice or air only adds capped force,
            // and a rope allows small pushes plus a rope jump.
            if (notOnIceGround && !isAttachedToRope)
            {
                if (InputManager.Instance.GetKeyPressed(Keyboard.Key.A))
                {
                    currentAnimation = AnimationType.RunLeft;

                    // The impulse is proportional to the gap between the current and the target
                    // speed, so the player reaches a steady run at once.
                    playerBody.ApplyLinearImpulseToCenter(new Vector2(-moveSpeed - playerBody.GetLinearVelocity().X, 0), true);
                }
                if (InputManager.Instance.GetKeyPressed(Keyboard.Key.D))
                {
                    currentAnimation = AnimationType.RunRight;

                    playerBody.ApplyLinearImpulseToCenter(new Vector2(moveSpeed - playerBody.GetLinearVelocity().X, 0), true);
                }
                if (ignoreFriction)
                {
                    playerBody.SetLinearVelocity(new Vector2(0, playerBody.GetLinearVelocity().Y));
                }
            }  
            else if(!isAttachedToRope)
            {
                if (InputManager.Instance.GetKeyPressed(Keyboard.Key.A))
                {
                    currentAnimation = AnimationType.RunLeft;
                    if(playerBody.GetLinearVelocity().X > -moveSpeed)
                        playerBody.ApplyForceToCenter(new Vector2(ropeJumpForce, 0), true);
                }
                if (InputManager.Instance.GetKeyPressed(Keyboard.Key.D))
                {
                    currentAnimation = AnimationType.RunRight;
                    if(playerBody.GetLinearVelocity().X < moveSpeed)
                        playerBody.ApplyForceToCenter(new Vector2(20, 0), true);
                }
            }
            else if(isAttachedToRope)
            {
                // A rope jump launches upward, starts the reattach cooldown and drops the
                // attachment.
                if ((InputManager.Instance.GetKeyPressed(Keyboard.Key.Space) || InputManager.Instance.GetKeyPressed(Keyboard.Key.W)) && canJumpOnRope)
                {
                    playerBody.ApplyLinearImpulseToCenter(new Vector2(0, ropeJumpForce), true);

                    if (AssetManager.Sounds["jump"].Status != SoundStatus.Playing)
                            AssetManager.Sounds["jump"].Play();

                    detachRope = true;
                    detachRopeTimer = 0f;
                    isAttachedToRope= false;
                    canJumpOnRope = false;
                }
                if (InputManager.Instance.GetKeyPressed(Keyboard.Key.A))
                {
                    currentAnimation = AnimationType.RunLeft;
                    if (playerBody.GetLinearVelocity().X > -moveSpeed)
                        playerBody.ApplyForceToCenter(new Vector2(-moveSpeed, 0), true);
                }
                if (InputManager.Instance.GetKeyPressed(Keyboard.Key.D))
                {
                    currentAnimation = AnimationType.RunRight;
                    if (playerBody.GetLinearVelocity().X < moveSpeed)
                        playerBody.ApplyForceToCenter(new Vector2(moveSpeed, 0), true);
                }
            }
            // Clears notOnIceGround and updates ignoreFriction for the next frame.
            UpdateBoolsAfterMovement();
        }
        private void Jump()
        {
            // Ground jump: an upward impulse, with the sound started only if it is not already
            // playing.
            if ((InputManager.Instance.GetKeyPressed(Keyboard.Key.Space) || InputManager.Instance.GetKeyPressed(Keyboard.Key.W)) && isGrounded && !isAttachedToRope)
            {
                playerBody.ApplyLinearImpulseToCenter(new Vector2(0, normalJumpForce), true);
                if (AssetManager.Sounds["jump"].Status != SoundStatus.Playing)
                    AssetManager.Sounds["jump"].Play();

                canJumpOnRope = false;
            }

            if ((InputManager.Instance.GetKeyPressed(Keyboard.Key.Space) || InputManager.Instance.GetKeyPressed(Keyboard.Key.W)) && canDoubleJump && firstJumpDone && !isAttachedToRope)
            {
                // Setting the Y velocity directly gives the same double jump height whether the
                // player is rising or falling.
                playerBody.SetLinearVelocity(new Vector2(playerBody.GetLinearVelocity().X, doubleJumpForce));
                AssetManager.Sounds["jump"].Play();
                canDoubleJump = false;
                canJumpOnRope = false;

            }
        }
        private void UpdateBoolsBeforeMovement()
        {
            if ((InputManager.Instance.GetKeyUp(Keyboard.Key.W) || InputManager.Instance.GetKeyUp(Keyboard.Key.Space)) && !isGrounded)
            {
                firstJumpDone = true;
            }

            if (InputManager.Instance.GetKeyUp(Keyboard.Key.W) || InputManager.Instance.GetKeyUp(Keyboard.Key.Space))
            {
                canJumpOnRope = true;
            }

            // Any overlap with a NoIceGroundRects area counts; ground outside them is treated as
            // ice.
            foreach (IntRect rect in Map.NoIceGroundRects)
            {
                if (collisionRect.Intersects(rect))
                {
                    notOnIceGround= true;
                }
            }
        }

        private void UpdateBoolsAfterMovement()
        {
            if (isGrounded && notOnIceGround)
                ignoreFriction = false;

            // Checked after the movement pass, so the stop takes effect on the next frame.
            if (InputManager.Instance.GetKeyUp(Keyboard.Key.D) || InputManager.Instance.GetKeyUp(Keyboard.Key.A))
                ignoreFriction = true;

            notOnIceGround = false;
        }
        
        private void DoSpriteAnimation()
        {
            // Column from elapsed time, row from the animation ordinal; RunLeft (3) at index 10.4
            // selects column 2 of row 3.
            int frameIndex = ((int)animationTimeIndex) % animationTypeFramesCount[(int)currentAnimation];

            animatedSprite.TextureRect = new IntRect(
                frameIndex * animatedSprite.TextureRect.Width,
                (int)currentAnimation * animatedSprite.TextureRect.Height,
                animatedSprite.TextureRect.Width,
                animatedSprite.TextureRect.Height);
        }

        private void OrientationAwareRunToIdle()
        {
            if(currentAnimation == AnimationType.RunLeft)
                currentAnimation = AnimationType.IdleLeft;

            if(currentAnimation == AnimationType.RunRight)
                currentAnimation = AnimationType.IdleRight;
        }

        private void CheckCollisions()
        {
            // Grounding is recomputed from scratch each frame.
            isGrounded = false;
            bounds = animatedSprite.GetGlobalBounds();

            // Built from the sprite's centre; a 96x96 scaled sprite at (100, 500) gives left 52,
            // top 452, size 96x101.
            collisionRect = new IntRect(new Vector2i((int)animatedSprite.Position.X - (int)bounds.Width / 2, (int)animatedSprite.Position.Y - (int)bounds.Height / 2), new Vector2i((int)bounds.Width, (int)bounds.Height + playerGroundCollisionOverlap));

            foreach (IntRect rect in Map.groundRects)
            {
                if(collisionRect.Intersects(rect))
                {
                    isGrounded = true;
                    canDoubleJump = true;
                    firstJumpDone = false;
                }
            }

            foreach (IntRect rect in Map.spikeRects)
            {
                if (collisionRect.Intersects(rect))
                {
                    Respawn();
                    AssetManager.Sounds["death"].Play();
                }
            }

            // Overlapping the finish sets the shared game state and plays the win sound.
            if(collisionRect.Intersects(Map.finishRect))
            {
                Game.m_currentGameState = GameState.Finished;
                AssetManager.Sounds["win"].Play();
            }

            CheckRopeCollision();
        }

        private void CheckRopeCollision()
        {
            foreach (StiffRope rope in Map.stiffRopes)
            {
                // Overlap with a rope handle attaches the player unless a recent rope jump set
                // detachRope.
                if(collisionRect.Intersects(rope.ropeHandleCollider) && !detachRope)
                {
                    if (!isAttachedToRope)
                        playerBody.SetLinearVelocity(new Vector2(-rope.rotation / rope.ropeRotationSpeed, 0));

                    isAttachedToRope = true;

                    // Horizontal speed drives the rope angle: vx = 2 gives rotation -60 degrees.
                    rope.rotation = -playerBody.GetLinearVelocity().X * rope.ropeRotationSpeed;

                    Vector2f ropeHandle = new Vector2f(rope.ropeSprite.Position.X - rope.ropeSprite.TextureRect.Width * rope.ropeSprite.Scale.X / 2, rope.ropeSprite.Position.Y + rope.ropeLength);
                    Vector2i size = new Vector2i((int)(rope.ropeSprite.TextureRect.Width * rope.ropeSprite.Scale.X), (int)(rope.ropeSprite.TextureRect.Height * rope.ropeSprite.Scale.Y) - rope.ropeLength);

                    // The handle's offset from the rope's top pivot is passed through
                    // Utils.RotateVector with the rope angle in radians, so the collider follows
                    // the swing.
                    ropeHandle = Utils.RotateVector(ropeHandle - rope.ropeSprite.Position, Utils.ToRadians(rope.rotation));

                    rope.ropeHandleCollider = new IntRect((Vector2i)(rope.ropeSprite.Position + ropeHandle), size);
                    playerBody.SetLinearVelocity(new Vector2(playerBody.GetLinearVelocity().X, 0));
                    // Vertical speed is zeroed and the body is moved so its centre sits at the
                    // handle collider's top-left corner, holding the player on the rope.
                    playerBody.SetTransform(new Vector2(rope.ropeHandleCollider.Left / Game.worldScale, rope.ropeHandleCollider.Top / Game.worldScale), 0);
                }
            }
        }

        private void Respawn()
        {
            // The fallback when no respawn point qualifies is (0, 0).
            Vector2f closestPointToLeft = new Vector2f(0, 0);

            foreach (Vector2f point in Map.respawnPoints)
            {
                // Picks the point with the largest X still left of the player's current pixel X;
                // points with X at or below 0 are never chosen.
                if (point.X > closestPointToLeft.X && point.X < (playerBody.Position.X * Game.worldScale))
                {
                    closestPointToLeft = point;
                }
            }

            playerBody.SetTransform(new System.Numerics.Vector2(closestPointToLeft.X / Game.worldScale, closestPointToLeft.Y / Game.worldScale), 0);
            playerBody.SetLinearVelocity(new System.Numerics.Vector2(0, 0));

            // Near the level start the camera uses a fixed centre; otherwise it centres
            // horizontally on the respawn point.
            if (closestPointToLeft.X < 100)
                Game.view.Center = new Vector2f(600, 400);
            else
                Game.view.Center = new Vector2f(closestPointToLeft.X, 400);

            // All ropes return to rest with their handle colliders rebuilt, using the same formula
            // as the StiffRope constructor.
            foreach (StiffRope rope in Map.stiffRopes)
            {
                rope.rotation = 0f;
                rope.ropeHandleCollider = new IntRect(new Vector2i((int)rope.ropeSprite.Position.X - (int)(rope.ropeSprite.TextureRect.Width * rope.ropeSprite.Scale.X / 2), (int)rope.ropeSprite.Position.Y + rope.ropeLength), new Vector2i((int)(rope.ropeSprite.TextureRect.Width * rope.ropeSprite.Scale.X), (int)(rope.ropeSprite.TextureRect.Height * rope.ropeSprite.Scale.Y) - rope.ropeLength));
            }
        }
    }
}
