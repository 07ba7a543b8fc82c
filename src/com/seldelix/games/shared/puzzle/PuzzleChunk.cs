/*
 * Drags a group of puzzle pieces with the mouse and merges it with another group once one of its
 * pieces lands on a matching snap spot. A press selects the chunk, scales it up and draws it at a
 * pickup depth; Update then keeps it under the cursor until the next press event calls Drop. Drop
 * restores scale and depth, renumbers depths if the shared counters got high, pushes the chunk
 * back inside the SaveZone box and then runs DropFinished. DropFinished snaps the chunk onto the
 * first matching spot and absorbs the chunk that owns that spot. The depth counters and SaveZone
 * are static, shared by every chunk.
 */
namespace com.seldelix.games.shared.puzzle
{
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class PuzzleChunk : MonoBehaviour
    {
        /// <summary>
        /// Static depth counters shared by all chunks: single pieces draw from Z_ORDER_SINGLE and
        /// multi-piece chunks from Z_ORDER_CHUNK. The 30-step gap that Reset_Z_Order sets keeps
        /// singles above chunks; before any reset both counters start at 0.
        /// </summary>
        private static int Z_ORDER_SINGLE;
        private static int Z_ORDER_CHUNK;
        public float TweenDuration;
        public float ScaleFactor;
        public float EdgeBounceStrength;
        public UITweener.Method TweenMethod;
        public static PuzzleConfig Config;
        private Transform droppedOn;
        [HideInInspector]
        public bool Selected;
        [HideInInspector]
        public List<PuzzlePiece> Pieces = new List<PuzzlePiece>();
        private Vector2 selectionOffset;
        private TweenScale scaleAnimation;
        private Vector3 origScale;
        private Vector2 min;
        private Vector2 max;

        /// <summary>
        /// Depth given to the held chunk. It stays above every value the counters keep, since
        /// LimitToGamesDepth renumbers all chunks once either counter reaches 98.
        /// </summary>
        private static int Z_PICKUP = 99;
        /// <summary>
        /// Each chunk's Start looks this up again and overwrites it; RestrictWithinBounds uses its
        /// box as the area chunks must stay in.
        /// </summary>
        private static BoxCollider SaveZone;

        void Start()
        {
            // Pieces starts with the children present now; CombineChunks later appends absorbed
            // pieces.
            Pieces.AddRange(this.GetComponentsInChildren<PuzzlePiece>());
            origScale = this.transform.localScale;
            SaveZone = GameObject.Find("SaveZone").collider as BoxCollider;
        }

        /// <summary>
        /// The counter is chosen by piece count, so a chunk that has grown past one piece moves
        /// from the single range to the chunk range on its next drop.
        /// </summary>
        public int Increase_Z_Order()
        {
            if (Pieces.Count == 1)
            {
                Z_ORDER_SINGLE++;
                return Z_ORDER_SINGLE;
            }
            else
            {
                Z_ORDER_CHUNK++;
                return Z_ORDER_CHUNK;
            }
        }

        void LimitToGamesDepth()
        {
            //limit this our amount if possible depending on single or chunk
		    if (Z_ORDER_SINGLE >= 98 || Z_ORDER_CHUNK >= 98)
            {
                // Sorting by current depth before renumbering keeps the drawing order: after
                // Reset_Z_Order(0), chunks get 1, 2, … and singles 31, 32, … in the same relative
                // order they had before.
                var list = new List<PuzzleChunk>((PuzzleChunk[])FindObjectsOfType(typeof(PuzzleChunk)));
                list = list.OrderBy(x => x.GetChunkDepth()).ToList();
                Reset_Z_Order(0);
                foreach (var pc in list)
                {
                    pc.updatePuzzlePieceDepth(pc.Increase_Z_Order());
                }
            }
        }

        /// <summary>
        /// Reads only the first child piece's texture depth; updatePuzzlePieceDepth gives all
        /// pieces of a chunk one depth. The chunk needs at least one PuzzlePiece child.
        /// </summary>
        int GetChunkDepth()
        {
	        var piece = GetComponentInChildren<PuzzlePiece>();
            var texture = piece.GetComponent<UITexture>();
            return texture.depth;
        }

        /// <summary>
        /// Example: Reset_Z_Order(0) sets chunks to 0 and singles to 30, so the next single gets
        /// depth 31 and the next chunk gets depth 1.
        /// </summary>
        public static void Reset_Z_Order(int value)
        {
            Z_ORDER_CHUNK = value;
            Z_ORDER_SINGLE = Z_ORDER_CHUNK + 30;
        }

        /// <summary>
        /// Any press event while selected drops the chunk, so the release after a grab ends the
        /// drag; a release on an unselected chunk does nothing.
        /// </summary>
        private void OnPress(bool pressed)
        {
            TBLog.LogInfo("Chunk pressed:" + this.gameObject.name);
            if (pressed && !Selected)
            {
                Selected = true;
                //offset center of shape to mouse position
                selectionOffset = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition) - this.transform.position;
                //animate the grab
                scaleAnimation = TweenScale.Begin(this.gameObject, TweenDuration / 2f, new Vector3(this.transform.localScale.x * ScaleFactor,
                                                                                                        this.transform.localScale.y * ScaleFactor));
                scaleAnimation.method = TweenMethod;
                // Local z is reset to 0 here and in Drop; drawing order comes only from the
                // texture depth set on the next line.
                this.transform.localPosition = new Vector3(
                                                    this.transform.localPosition.x,
                                                    this.transform.localPosition.y,
                                                    0);
                updatePuzzlePieceDepth(Z_PICKUP);
            }
            else if (Selected)
            {
                Drop();
            }
        }

        public void Drop()
        {
            Selected = false;
            // Stopping the grab tween before origScale is restored keeps it from overwriting the
            // restored scale on later frames.
            if (scaleAnimation != null) scaleAnimation.enabled = false;
            this.transform.localPosition = new Vector3(
                this.transform.localPosition.x,
                this.transform.localPosition.y,
                0);
            // The new depth comes from the counter before LimitToGamesDepth, which may then
            // renumber every chunk, this one included; bounds are checked last, so the snap check
            // runs only after any push-back.
            updatePuzzlePieceDepth(Increase_Z_Order());
            this.gameObject.transform.localScale = origScale;
            LimitToGamesDepth();
            RestrictWithinBounds();
        }

        /// <summary>
        /// Builds one box around every child collider and asks NGUIMath.ConstrainRect for the shift
        /// that moves it inside SaveZone. Pieces must hold at least one piece.
        /// </summary>
        public void RestrictWithinBounds()
        {
            //calculate bound of chunk
            var bounds = new Bounds(Pieces[0].collider.bounds.center, Pieces[0].collider.bounds.size);
            var colliders = this.GetComponentsInChildren(typeof(Collider));
            foreach (Collider col in colliders)
            {
                if (col != renderer)
                {
                    bounds.Encapsulate(col.bounds);
                }
            }

            //calculate distance the bounds need to move to be within safe zone
            Vector3 distance = NGUIMath.ConstrainRect(bounds.min, bounds.max, SaveZone.bounds.min, SaveZone.bounds.max);

            //restrict bounds within safe zone
            if (distance.magnitude > 0.001f)
            {
                TBLog.LogInfo("constrain magnitude: " + distance.magnitude);
                // Z is dropped so the spring moves the chunk only in the plane.
                distance = new Vector3(distance.x, distance.y, 0);
                var sp = SpringPosition.Begin(gameObject, this.transform.position + distance, 13);
                // The snap check waits for the spring to finish, so a chunk pushed back inside can
                // still snap at its final position.
                sp.onFinished += OnDropFinished;
                sp.worldSpace = true;
            }
            else
            {
                // Shifts of 0.001 or less count as already inside, so the snap check runs at once.
                OnDropFinished();
            }
        }

        void OnDropFinished()
        {
            StartCoroutine(DropFinished());
            
        }

        /// <summary>
        /// After a 0.1 s pause, snaps the chunk by the first piece that is within reach of a snap
        /// spot, then absorbs the chunk that owns that spot.
        /// </summary>
        IEnumerator DropFinished()
        {
            yield return new WaitForSeconds(0.1f);

            foreach (PuzzlePiece piece in Pieces)
            {
                // CheckForCorrectPosition removes the spot it returns, so a spot matches only
                // once, even when the merge below is skipped.
                droppedOn = piece.CheckForCorrectPosition();
                if (droppedOn != null)
                {
                    // Moves the whole chunk by this piece's offset from the spot so the piece
                    // lands exactly on it; for example, a piece at (5, 3) and a spot at (4, 3)
                    // give (1, 0), which shifts the chunk one unit left.
                    Vector3 distance = new Vector3(
                                            piece.transform.position.x - droppedOn.position.x,
                                            piece.transform.position.y - droppedOn.position.y,
                                            0);
                    this.transform.position = this.transform.position - distance;
                    break; //stop the snapping after snapping
                }
            }
            //offset the position based on position and closest snap spot
            if (droppedOn != null)
            {
                // Takes the spot's grandparent as the owning chunk (spot under piece under chunk);
                // no merge happens while either chunk is selected.
                PuzzleChunk chunk = droppedOn.parent.parent.gameObject.GetComponent<PuzzleChunk>();
                if (!chunk.Selected && !Selected)
                {
                    CombineChunks(droppedOn.parent.parent.gameObject.GetComponent<PuzzleChunk>());
                    Destroy(droppedOn.gameObject);
                }
            }
        }

        /// <summary>
        /// Moves every piece of other under this chunk and routes their events here, then notifies
        /// ancestors through PiecesCombined and destroys the emptied chunk. Merging a chunk with
        /// itself does nothing.
        /// </summary>
        public void CombineChunks(PuzzleChunk other)
        {
            TBLog.LogInfo("CombineChunks!");
            if (other.gameObject != this.gameObject)
            {
                this.audio.Play();
                foreach (PuzzlePiece piece in other.Pieces)
                {
                    // Local scale is saved and put back because reparenting through
                    // transform.parent keeps world scale, which would otherwise change the local
                    // scale under the new parent.
                    Vector3 scale = piece.transform.localScale;
                    piece.transform.parent = transform;
                    piece.transform.localScale = scale;
                    piece.transform.localPosition = new Vector3(
                                                        piece.transform.localPosition.x,
                                                        piece.transform.localPosition.y,
                                                        0f);                                                 
                    // Presses on moved pieces now reach this chunk's OnPress.
                    piece.GetComponent<UIForwardEvents>().target = gameObject;
                }
                Pieces.AddRange(other.Pieces);
                SendMessageUpwards("PiecesCombined", other);
                Destroy(other.gameObject);
            }
        }

        /// <summary>
        /// Gives all child piece textures the same depth, so a chunk draws as one layer. It walks
        /// the current children, not the Pieces list.
        /// </summary>
        public void updatePuzzlePieceDepth(int updatedDepth)
        {
            //update each texture child with proper depth
            var texturePieces = this.GetComponentsInChildren<PuzzlePiece>();
            foreach (var piece in texturePieces)
            {
                piece.GetComponent<UITexture>().depth = updatedDepth;
            }
        }

        void Update()
        {
            if (Selected)
            {
                // The stored offset keeps the grab point under the cursor; z stays where the chunk
                // already is.
                Vector3 mousePos = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
                this.transform.position = new Vector3(mousePos.x - selectionOffset.x,
                                                    mousePos.y - selectionOffset.y,
                                                    this.transform.position.z);
            }
        }
    }
}
