/// <summary>
/// Fills a card with symbol GameObjects drawn from ID pools and removes them again when they match.
/// Most generators take a random free slot from symbolLocalPositions, delete that slot and add the
/// new object to symbolList. The duplicate generators also record each symbol in symbolMatchedList
/// and preferMoveSymbolList, and they set the card controller's matchIndex. CollectMatchSymbols
/// removes matching symbols and stores their world positions in eliminatePosList, from which
/// GenerateSymbolsByEliminatePosList later refills the card. Punch adjacency is worked out from
/// inner and outer ring positions with a 0.3 tolerance, and InitCard clears the per-card lists and
/// count.
/// </summary>
public class NormalCard : Card {
	// Symbols that could be eliminated in this card 
	protected int eliminateSymbolNumInThisCard;				// Remember to store this number along with card data
	// Symbol match will record the number of symbols that could be Match(by icon), and the index of it's corresponding beatCard is this card index minus 1.

	public System.Collections.Generic.List<UnityEngine.GameObject> preferMoveSymbolList = new System.Collections.Generic.List<UnityEngine.GameObject>(4);

	/// <summary>
	/// Record the position of the symobls that have been eliminated
	/// </summary>
	public System.Collections.Generic.List<UnityEngine.Vector2> eliminatePosList = new System.Collections.Generic.List<UnityEngine.Vector2>(8);

	/// <summary>
	/// Symbol ID placed by InspireSymbol; it is -1 at first and after QuitInspire, when the
	/// probability is also 0, so no inspired symbol is added.
	/// </summary>
	private int InspireSymbolID = -1;
	/// <summary>
	/// Chance per original free slot, tested against Random.Range(0f, 1f); at 0 the strict
	/// comparison never passes, and 0.25 fills on average a quarter of the free slots.
	/// </summary>
	private float InspireGenProbability;

	/// <summary>
	/// 产生符号
	/// </summary>
	private void InspireSymbol()
	{
		// The number of attempts is fixed from the free-slot count before the loop, while each
		// success removes a slot, so later draws choose from fewer positions and later generators
		// cannot reuse them.
		int positionCount = symbolLocalPositions.Count;
		int randomIdxPISP;
		for( int i = 0; i < positionCount; ++i)
		{
			
			if(InspireGenProbability > UnityEngine.Random.Range(0f, 1f))
			{
				randomIdxPISP = UnityEngine.Random.Range(0, symbolLocalPositions.Count);
				UnityEngine.GameObject newSymbolGO = GenerateSymbolGOByID(InspireSymbolID , symbolLocalPositions[ randomIdxPISP ]);
				symbolLocalPositions.RemoveAt( randomIdxPISP );
				initSymbolState( newSymbolGO );
				// Inspired symbols count toward symbolList, so GenerateSymbolsFromPool only fills
				// the slots still missing afterwards; they are tinted cyan (0,1,1).
				base.symbolList.Add( newSymbolGO );
				// 变色
				newSymbolGO.transform.Find("icon").GetComponent<UnityEngine.SpriteRenderer>().color = new UnityEngine.Color(0, 1, 1);
			}
		}
	}

	/// <summary>
	/// Enables inspired generation for later GenerateSymbolsFromPool calls; the settings persist
	/// until QuitInspire because InitCard does not reset them.
	/// </summary>
	public void SetInspire(int id, float probability)
	{
		InspireSymbolID = id;
		InspireGenProbability = probability;
	}
	public void QuitInspire()
	{
		InspireSymbolID = -1;
		InspireGenProbability = 0f;
	}

	/// <summary>
	/// Fills the card up to symbolMaxNum. With no avatar list, every ID is a plain random pool
	/// draw; otherwise SymbolFreshCalculator decides per slot whether to take a duplicate avatar's
	/// type, and a pool draw still counts as matched if an avatar shares its type.
	/// </summary>
	public override void GenerateSymbolsFromPool (System.Collections.Generic.List<int> referCardRandomPool, bool shouldRemoveFromPool = true, System.Collections.Generic.List<SymbolDuplicateAvator> duplicateAvatorList = null, bool isRecordMatched = false)
	{
		// generate symbol that need to be inspired
		InspireSymbol();

		// generate the rest symbols as normal cards
		int randomIdxGSP;
		int iconID;
		bool isMatched = false;
		int newidx = -1;
		SymbolDuplicateAvator sda = null;
		// Taken after InspireSymbol ran, so on an empty card with symbolMaxNum 8 and two inspired
		// symbols, six more are generated.
		int generateSymbolNumber = symbolMaxNum - symbolList.Count;
		for (int j = 0; j < generateSymbolNumber; j++) 
		{
			isMatched = false;

			if (duplicateAvatorList != null) 
			{
				isMatched = SymbolFreshCalculator.IsDuplicatedTargetSymbol(battleData.percentDuplicateWhenSwitch);
				// if this symbol should be a duplicated one, and there are still vacant duplicate practice pool
				if (isMatched && duplicateAvatorList.Count > 0) {
					newidx = UnityEngine.Random.Range (0, duplicateAvatorList.Count);
					sda = duplicateAvatorList [newidx];
					iconID = duplicateAvatorList [newidx].symbolType;
					duplicateAvatorList.RemoveAt (newidx);
					// When the pool no longer holds this type, the slot is retried with --j
					// instead of placing an ID the pool has already given away.
					if (shouldRemoveFromPool && !referCardRandomPool.Contains(iconID)) {
						--j;
						continue;
					}
				}
				else {
					// Reached on a failed duplicate roll or an empty avatar list; the flag is
					// reset and the linear scan marks the draw matched if any avatar has the same
					// type.
					newidx = UnityEngine.Random.Range (0, referCardRandomPool.Count);
					iconID = referCardRandomPool [newidx];
					isMatched = false;
					for( int i= 0 ; i < duplicateAvatorList.Count; ++i)
					{
						if(duplicateAvatorList[i].symbolType == iconID)
						{
							sda = duplicateAvatorList[i];
							isMatched = true;
							break;
						}
					}
				}
			} 
			else 
			{
				newidx = UnityEngine.Random.Range (0, referCardRandomPool.Count);
				iconID = referCardRandomPool [newidx];
			}
			// List.Remove drops only the first occurrence, so a pool holding an ID twice can still
			// yield it once more.
			if (shouldRemoveFromPool) referCardRandomPool.Remove( iconID );
			randomIdxGSP = UnityEngine.Random.Range (0, symbolLocalPositions.Count);
			UnityEngine.GameObject newSymbolGO = GenerateSymbolGOByID (iconID, symbolLocalPositions [randomIdxGSP]);
			symbolLocalPositions.RemoveAt (randomIdxGSP);
			initSymbolState (newSymbolGO);
			base.symbolList.Add(newSymbolGO);

			// Only cards at index 1 or 2 record matched symbols; both lists get the same object so
			// CollectMatchSymbols can drop it from each.
			if(isMatched && cardIndex >= 1 && cardIndex <= 2 ){
				symbolMatchedList.Add(newSymbolGO.GetComponent<Symbol>());
				preferMoveSymbolList.Add(newSymbolGO);
			}
		}
	}

	/// <summary>
	/// Generate new symbol GameObject according to [eliminatePosList], 
	/// which will be cleared after generation.
	/// </summary>
	/// <param name="recoverSymbols">Recover symbols.</param>
	public void GenerateSymbolsByEliminatePosList(System.Collections.Generic.List<Symbol> recoverSymbols = null){
		// Nothing was eliminated, so the card is left as it is and the random pool is not rebuilt.
		if ( eliminatePosList.Count <= 0 ) return;
		InitRandomPool ( );
		int generateSymbolNumber = symbolMaxNum - symbolList.Count;
		for (int j = 0; j < generateSymbolNumber; j++) 
		{		
			// IDs are drawn from cardRandomPool without removal, so refilled symbols can repeat
			// each other.
			int iconID = cardRandomPool [UnityEngine.Random.Range (0, cardRandomPool.Count)];
			UnityEngine.GameObject newSymbolGO = GenerateSymbolGOByID ( iconID, eliminatePosList[0]);
			// eliminatePosList holds world x,y captured in CollectMatchSymbols, so the position is
			// reapplied in world space after creation; each refill consumes the front entry.
			newSymbolGO.transform.position = eliminatePosList[0];
			initSymbolState ( newSymbolGO );
			symbolList.Add( newSymbolGO );
			if( recoverSymbols != null ) recoverSymbols.Add( newSymbolGO.GetComponent<Symbol>() );
			eliminatePosList.RemoveAt(0);
		}
	}

	/// <summary>
	/// 根据[重复符号池]生成重复符号 
	/// </summary>
	/// <param name="shouldRemoveFromPool">Should remove from pool.</param>
	/// <param name="matchedList">把生成的重复符号桥连接到这个表里（包括预置的重复符号），为null表示不需要.</param>
	/// <param name="isRecordMatched">表示是否需要把最新生成的重复符号记在 symbolMatchedList 里，以便在消除的时候随机加成分数.</param>
	public override void GenerateDuplicateSymbols (int matchPairNum, System.Collections.Generic.List<SymbolDuplicateAvator> duplicateAvatorList, System.Collections.Generic.List<int> referCardRandomPool, bool shouldRemoveFromPool = true, System.Collections.Generic.List<Symbol> matchedList = null, bool isRecordMatched = false)
	{
		int randomIdxDS;
		UnityEngine.GameObject newSymbolGO;
		SymbolDuplicateAvator sda = null;
		// Runs min(matchPairNum, avatar count) times. If the list is shorter than matchPairNum,
		// every pass reuses entry 0, so matchPairNum 3 with two avatars gives two symbols of the
		// first avatar's type; otherwise entries 0 to matchPairNum-1 are used in order.
		for (int j = 0; j < UnityEngine.Mathf.Min(matchPairNum , duplicateAvatorList.Count) ; j++) 
		{
			if (duplicateAvatorList.Count < matchPairNum)
				sda = duplicateAvatorList[0];
			else
				sda = duplicateAvatorList[j];
			// The avatar list itself is not changed; only the pool loses the type when
			// shouldRemoveFromPool is set.
			if( shouldRemoveFromPool ) referCardRandomPool.Remove(sda.symbolType);
			randomIdxDS = UnityEngine.Random.Range( 0 , symbolLocalPositions.Count );
			newSymbolGO = GenerateSymbolGOByID(sda.symbolType , symbolLocalPositions[randomIdxDS]);
			symbolLocalPositions.RemoveAt( randomIdxDS );
			initSymbolState( newSymbolGO );
			symbolList.Add(newSymbolGO);
			preferMoveSymbolList.Add(newSymbolGO);
			symbolMatchedList.Add( newSymbolGO.GetComponent<Symbol>() );
			// The first placed type becomes the card controller's matchIndex.
			if(j == 0){
				BattleManager.Instance.cardController.matchIndex = sda.symbolType;
			}
		}
	}

	/// <summary>
	/// 根据[重复符号池]按权重生成重复符号
	/// </summary>
	/// <param name="shouldRemoveFromPool">Should remove from pool.</param>
	/// <param name="matchedList">把生成的重复符号桥连接到这个表里（包括预置的重复符号），为null表示不需要.</param>
	/// <param name="isRecordMatched">表示是否需要把最新生成的重复符号记在 symbolMatchedList 里，以便在消除的时候随机加成分数.</param>
	public override void GenerateDuplicateSymbolsByWeights (int matchPairNum, float weightPower, System.Collections.Generic.List<SymbolDuplicateAvator> duplicateAvatorList, System.Collections.Generic.List<int> referCardRandomPool, bool shouldRemoveFromPool = true, System.Collections.Generic.List<Symbol> matchedList = null, bool isRecordMatched = false)
	{
		int randomIdxDS;
		UnityEngine.GameObject newSymbolGO;
		SymbolDuplicateAvator sda = null;
		var rs = new RandomSelector<SymbolDuplicateAvator>();
		foreach (var i in duplicateAvatorList){
			// Weight is 1000 * duplicateNum^weightPower truncated to int: with power 2,
			// duplicateNum 3 gives 9000 and duplicateNum 2 gives 4000; power 0 makes every weight
			// 1000.
			rs.AddOption ( i , (int)(1000 * UnityEngine.Mathf.Pow((float)i.duplicateNum , weightPower)));
		}

		for (int j = 0; j < UnityEngine.Mathf.Min(matchPairNum , duplicateAvatorList.Count) ; j++) 
		{
			// In chapter -1 the first draw is forced to the first avatar instead of the weighted
			// selection.
			if(j == 0 && battleData.chapter == -1){
				// 在这一关 第一次必定 是 第一个符号
				sda = duplicateAvatorList[0];
			} else 
				sda = rs.RandomSelect();

			// The chosen avatar's weight is zeroed after every draw, including the forced first
			// one.
			rs.SetOptionWeight(sda , 0);
			if( shouldRemoveFromPool ) referCardRandomPool.Remove(sda.symbolType);
			randomIdxDS = UnityEngine.Random.Range( 0 , symbolLocalPositions.Count );
			newSymbolGO = GenerateSymbolGOByID(sda.symbolType , symbolLocalPositions[randomIdxDS]);
			symbolLocalPositions.RemoveAt( randomIdxDS );
			initSymbolState( newSymbolGO );
			symbolList.Add(newSymbolGO);
			preferMoveSymbolList.Add( newSymbolGO );
			symbolMatchedList.Add( newSymbolGO.GetComponent<Symbol>() );

			if(j == 0){
				BattleManager.Instance.cardController.matchIndex = sda.symbolType;
			}
		}
	}

	/// <summary>
	/// 消除与symbol符号花色相同的符号（isColorMatched表示花色相同，isExtraElimination为选择消除与下一张牌的符号数量差量值最大值相同的符号），
	/// 消除的符号会被添加到eliminateSymbolList中，同时该牌的symbolList中添加一个为null的元素
	/// </summary>
	/// <param name="symbol">Symbol.</param>
	/// <param name="eliminateSymbolList">Eliminate symbol list.</param>
	public virtual void CollectMatchSymbols(Symbol symbol, System.Collections.Generic.List<UnityEngine.GameObject> eliminateSymbolList, 
								            bool isTopCard = false, bool isColorMatched = false, bool isAllColorMatched = false, bool isExtraElimination = false, bool isPunch = false)
	{
		// Stays 0 unless extra elimination is requested; ChooseUnluckySymbolId also returns 0 when
		// it finds no candidate.
		int eliSymbolId = 0;
		if (isExtraElimination) 
		{
			eliSymbolId = ChooseUnluckySymbolId(symbol.symbolID);
		}

		if (isPunch) {
			Punch(symbol, false);
		}

		// Reset on each call, so EliminateSymbolNum reports only the latest collection.
		eliminateSymbolNumInThisCard = 0;
		Symbol tempSymbol = null;
		for(int i = 0;i < symbolList.Count; i++)
		{
			tempSymbol = symbolList[i].GetComponent<Symbol>();

			// Any one condition removes the symbol; isColorMatched and isAllColorMatched apply the
			// same color test here.
			if(tempSymbol.symbolID == symbol.symbolID || 
			   isColorMatched && tempSymbol.SymbolIconColor == symbol.SymbolIconColor ||
			   isExtraElimination && tempSymbol.symbolID == eliSymbolId||
			   isPunch && IsAdjacent(tempSymbol ,symbol) ||
			   isAllColorMatched && tempSymbol.SymbolIconColor == symbol.SymbolIconColor)
			{
				
				eliminateSymbolNumInThisCard ++;
				eliminateSymbolList.Add(symbolList[i]);
				// Only x and y of the world position are kept; GenerateSymbolsByEliminatePosList
				// refills at these spots.
				eliminatePosList.Add(new UnityEngine.Vector2(symbolList[i].transform.position.x , symbolList[i].transform.position.y));
				
				// On the top card the preferred-move and matched lists are left untouched.
				if(!isTopCard)
				{
					preferMoveSymbolList.Remove( symbolList[i] );
					symbolMatchedList.Remove( tempSymbol );
				}
				symbolList.RemoveAt(i);
				// Stepping i back keeps the element that shifted into slot i from being skipped.
				i--;
			}
			
			// tempSymbol still refers to the removed object, whose transform is unchanged. The
			// rift line sits at the midpoint, scales to 1.1 times the distance, turns its right
			// axis from tempSymbol toward symbol, uses symbol's sorting layer and starts inactive.
			if( isPunch && IsAdjacent(tempSymbol ,symbol) ) {
				UnityEngine.GameObject riftLine = UnityEngine.Resources.Load("Prefabs/RiftLine") as UnityEngine.GameObject;
				riftLine = UnityEngine.Object.Instantiate(riftLine);
				riftLine.transform.position = UnityEngine.Vector3.Lerp( tempSymbol.transform.position , symbol.transform.position, 0.5f);
				float d = UnityEngine.Vector3.Distance(tempSymbol.transform.position, symbol.transform.position);
				riftLine.transform.SetParent(symbol.transform);
				riftLine.transform.localScale = UnityEngine.Vector3.one * d * 1.1f;
				riftLine.transform.FindChild("Image").GetComponent<UnityEngine.SpriteRenderer>().sortingLayerName = symbol.SymbolSortingLayer;
				riftLine.transform.FindChild("Image").GetComponent<UnityEngine.SpriteRenderer>().sortingLayerID = UnityEngine.SortingLayer.NameToID(symbol.SymbolSortingLayer);
				riftLine.transform.right = symbol.transform.position - tempSymbol.transform.position;
				riftLine.SetActive(false);
			}
		}
		
	}

	/// <summary>
	/// Picks an ID that appears once on this card, not at all on the card at cardList index 1, and
	/// differs from EliSymbolId. For this card [4,4,7,9] and that card [9,2], 4 becomes
	/// Interesting, 9 Useful and 7 stays Useless, so 7 is returned; if EliSymbolId is 7, the result
	/// is 0.
	/// </summary>
	protected virtual int ChooseUnluckySymbolId(int EliSymbolId)
	{
		int res = 0;
		System.Collections.Generic.List<UnityEngine.GameObject> listFirst = BattleManager.Instance.cardController.cardList [1].GetComponent<Card>().symbolList;
		int tmpId = 0;
		// The shared dictionary is cleared first so entries from an earlier call do not carry
		// over.
		SymbolValueDicBySymbolId.Clear();
		for (int i = 0; i < symbolList.Count; i++) 
		{
			tmpId = symbolList[i].GetComponent<Symbol>().symbolID;
			if ( SymbolValueDicBySymbolId.ContainsKey( tmpId ))
				SymbolValueDicBySymbolId[tmpId] = SymbolValue.Interesting;
			else
				SymbolValueDicBySymbolId.Add(tmpId , SymbolValue.Useless);
		}

		for (int i = 0; i < listFirst.Count; i++) 
		{
			tmpId = listFirst[i].GetComponent<Symbol>().symbolID;
			if( SymbolValueDicBySymbolId.ContainsKey( tmpId ))
			{
				if(SymbolValueDicBySymbolId[tmpId] == SymbolValue.Interesting)
					SymbolValueDicBySymbolId[tmpId] = SymbolValue.InterestinglyUseful;
				else
					SymbolValueDicBySymbolId[tmpId] = SymbolValue.Useful;
			}
		}
		System.Collections.Generic.List<int> uselessList = new System.Collections.Generic.List<int>();
		foreach( System.Collections.Generic.KeyValuePair<int , SymbolValue> pair in SymbolValueDicBySymbolId )
		{
			if(pair.Value == SymbolValue.Useless){
				uselessList.Add(pair.Key);
			}
		}
		if(uselessList.Contains(EliSymbolId))
			uselessList.Remove(EliSymbolId);
		
		if (uselessList.Count != 0)
			res = uselessList [UnityEngine.Random.Range (0, uselessList.Count)];

		return res;
	}

	/// <summary>
	/// Symbols on different cards are never adjacent, and two inner slots always are. For an
	/// inner-outer pair the result depends on the number of inner slots: with one, always; with
	/// two, same side of x = 0, where x = 0 counts for both; with three, IsInOutAdjacent. Two outer
	/// slots use IsOuterAjacent.
	/// </summary>
	protected bool IsAdjacent(Symbol s1 , Symbol s2)
	{
		if(s1.cardIndex != s2.cardIndex){
			return false;
		}
		UnityEngine.Vector2 v1 = s1.gameObject.transform.localPosition;
		UnityEngine.Vector2 v2 = s2.gameObject.transform.localPosition;
		int innerVNum = innerVList.Count;
		// If either of the symbol is in internal circle
		if(IsInnerV(v1)){
			if(IsInnerV(v2))
				return true;
			if(innerVNum == 1)
				return true;
			else if(innerVNum == 2){
				if(v1.x * v2.x >= 0)
					return true;
				else
					return false;
			}
			else{
				return IsInOutAdjacent(v1 , v2);
			}
		}
		else if(IsInnerV(v2)){
			if(innerVNum == 1)
				return true;
			else if(innerVNum == 2){
				if(v1.x * v2.x >= 0)
					return true;
				else
					return false;
			}
			else{
				return IsInOutAdjacent(v2 , v1);
			}
		}
		// When both symbols are in external circle
		else
		{
			return IsOuterAjacent(v1 , v2);
		}

	}

	/// <summary>
	/// Matches against innerVList with the 0.3 tolerance on each axis separately.
	/// </summary>
	private bool IsInnerV(UnityEngine.Vector2 v){
		for(int i = 0; i < innerVList.Count; i++){
			if(IsAboutEqual(v.x , innerVList[i].x)){
				if(IsAboutEqual(v.y , innerVList[i].y))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Outer slots lie on a regular polygon of radius cardRadius whose neighbours are a chord
	/// 2R·sin(π/n) apart. With n 6 and radius 2 the chord is 2, so distances within 0.3 of 2 count.
	/// Three or fewer outer slots never count.
	/// </summary>
	private bool IsOuterAjacent(UnityEngine.Vector2 v1 , UnityEngine.Vector2 v2){
		int innerVNum = innerVList.Count;
		int outerVNum = symbolMaxNum - innerVNum;
		if(outerVNum <= 3)
			return false;

		float gap = (float)cardRadius * 2f * UnityEngine.Mathf.Sin( (float)UnityEngine.Mathf.PI / outerVNum);

		return IsAboutEqual(UnityEngine.Vector2.Distance(v1 , v2) , gap);
	}

	/// <summary>
	/// The two inner slots other than vIn define the line y = kx + b. The outer symbol is adjacent
	/// when it lies strictly on the same side of that line as vIn, which a positive product of the
	/// signed offsets shows.
	/// </summary>
	private bool IsInOutAdjacent(UnityEngine.Vector2 vIn , UnityEngine.Vector2 vOut){
		if(innerVList.Count != 3){
			UnityEngine.Debug.LogError("innerVlist.Count != 3");
			return false;
		}
		UnityEngine.Vector2 v1 = UnityEngine.Vector2.zero;
		UnityEngine.Vector2 v2 = UnityEngine.Vector2.zero;

		for(int i = 0; i < innerVList.Count; i++){
			if(IsAboutEqual(vIn.x , innerVList[i].x)){
              if(IsAboutEqual(vIn.y , innerVList[i].y)){
					continue;
              }
			}
			if(v1 == UnityEngine.Vector2.zero)
				v1 = new UnityEngine.Vector2(innerVList[i].x , innerVList[i].y);
			else
				v2 = new UnityEngine.Vector2(innerVList[i].x , innerVList[i].y);
		}

		float k = (v2.y - v1.y) / (v2.x - v1.x);
		float b = v1.y - k * v1.x;
		return (k * vIn.x - vIn.y + b) * (k * vOut.x - vOut.y + b) > 0;


	}

	/// <summary>
	/// Absolute tolerance of 0.3 units, with the boundary itself excluded.
	/// </summary>
	private bool IsAboutEqual(float f1 , float f2){

		return UnityEngine.Mathf.Abs(f1-f2) < 0.3f;
	}

	/// <summary>
	/// Returns a symbol to move, or null. The parameter shadows the field, and destroyed entries
	/// are removed from it in place.
	/// </summary>
	public UnityEngine.GameObject GetRandomSymbolFromList(float percentRefill, System.Collections.Generic.List<UnityEngine.GameObject> preferMoveSymbolList)
	{
		// check which gameobject is valid (one that isn't destroyed)
		System.Collections.Generic.List<UnityEngine.GameObject> preferMoveSymbolListOld = new System.Collections.Generic.List<UnityEngine.GameObject>();
		for (int j = 0; j < preferMoveSymbolList.Count; j++) {
            if (preferMoveSymbolList.Count == 0) break;
            // Unity's overloaded == reports destroyed GameObjects as null, so this pass drops
            // them.
            if (preferMoveSymbolList[j] == null) {
                preferMoveSymbolList.RemoveAt(j);
                j--;
            }
		}

		// With percentRefill 0, the candidates are idle or wrongly clicked symbols that are not
		// already preferred; any other value takes every symbol except the trick symbol.
		if (percentRefill == 0) {
			for( int i = 0; i < symbolList.Count; ++i){
				if(!preferMoveSymbolList.Contains( symbolList[i] )){
                    if (symbolList[i].GetComponent<Symbol>().SymbolState == Symbol.ESymbolState.IDLE || symbolList[i].GetComponent<Symbol>().SymbolState == Symbol.ESymbolState.WRONGCLICKED){
                        preferMoveSymbolListOld.Add(symbolList[i]);
                    }
				}
			}
		} else {
			preferMoveSymbolListOld.AddRange (symbolList);
			for (int i = 0; i < preferMoveSymbolListOld.Count; i++) {
				if (preferMoveSymbolListOld [i].GetComponent <Symbol> ().symbolID == TrickManagerPVP.TRICK_SYMBOL_ID) {
					preferMoveSymbolListOld.RemoveAt (i);
					i--;
				}
			}
		}

		int randomIdxRSFPMSL = preferMoveSymbolListOld.Count;
		UnityEngine.GameObject result = null;

		// Candidates are taken from the front with no random draw, and the first IDLE one is
		// returned; other states are skipped, so an empty or all-busy list gives null.
		while (randomIdxRSFPMSL > 0) {
			
			if (randomIdxRSFPMSL > 0) {
				result = preferMoveSymbolListOld [0];
				preferMoveSymbolListOld.RemoveAt ( 0 );
				if (result.GetComponent<Symbol> ().SymbolState == Symbol.ESymbolState.IDLE) {
					randomIdxRSFPMSL = 0;
				} else {
					randomIdxRSFPMSL = preferMoveSymbolListOld.Count;
					result = null;
				}
			} else {
				randomIdxRSFPMSL = 0;
				result = null;
			}
		}
		
		return result;
	}

	/// <summary>
	/// 重新排列 SymbolList 的 positions 
	/// </summary>
	public void ReOrderPosList(){
		// Symbol i moves to reordered position i, so the position list must hold at least as many
		// entries as symbolList.
		symbolLocalPositions = SymbolPosCalculator.ReOrderPosList (symbolLocalPositions);

		for (int i = 0; i < symbolList.Count; i++) {
			UnityEngine.GameObject sym = symbolList[i];
			Symbol symbol = sym.GetComponent<Symbol>();
			UnityEngine.Vector2 v = symbolLocalPositions[i];
			symbol.MoveBetweenCards ( new UnityEngine.Vector3(v.x , v.y , 0));
		}
	}

	/// <summary>
	/// IDs go to positions in list order, and unlike the random generators these positions stay in
	/// symbolLocalPositions.
	/// </summary>
	public void GenerateCardBySymbolList ( System.Collections.Generic.List<int> symbolIDList){
		int i = 0;
		foreach (int id in symbolIDList) {
			UnityEngine.GameObject newSymbolGO = GenerateSymbolGOByID ( id, symbolLocalPositions [ i ]);
			initSymbolState( newSymbolGO );
			symbolList.Add( newSymbolGO );
			i++;
		}
	}

	public override void UpdateMatchedSymbol()
	{
		base.UpdateMatchedSymbol ();
		// Rebuilt from symbolMatchedList after the base update so both lists name the same
		// symbols.
		preferMoveSymbolList.Clear ();
		for (int i = 0; i < symbolMatchedList.Count; i++) {
			preferMoveSymbolList.Add ((symbolMatchedList [i] as Symbol).gameObject);
		}
	}

	public NormalCard(){}

	/// <summary>
	/// Count from the latest CollectMatchSymbols call.
	/// </summary>
	public int EliminateSymbolNum{ get{ return eliminateSymbolNumInThisCard; } }

	/// <summary>
	/// Clears the per-card lists and the count after the base init; the inspire settings are kept.
	/// </summary>
	public override void InitCard(BattleData _battleData, int _cardIndex)
	{
		base.InitCard(_battleData, _cardIndex);
		eliminatePosList.Clear ();
		preferMoveSymbolList.Clear ();
		eliminateSymbolNumInThisCard = 0;
	}

}
