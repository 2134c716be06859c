/*
 * Two campaign behaviors run on game events. The first, on load, unregisters heroes in the human
 * player's clan who have never been met and have no parents or children, and wanderers with no
 * skill points. The second lets AI lords recruit wanderers from a settlement into empty scout,
 * surgeon, quartermaster or engineer slots. Each recruit is recorded in a saved table of (leader,
 * role), along with an equipment plan. When the party leaves a town, the party leader's gold moves
 * to the clan leader and companions are re-equipped by UCAITrade. Each day, AI companions who are
 * outside any party rejoin their recorded leader's party and take back their role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.SkillEffect;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace UsefullCompanions
{
	/// <summary>
	/// Saves no data; all of its work runs once per game load.
	/// </summary>
	internal class Fixes : CampaignBehaviorBase
	{
		//确保无法召唤的已存在英雄能正确释放，避免不小心创造伪NPC
		public override void RegisterEvents()
		{
			CampaignEvents.OnGameLoadedEvent.AddNonSerializedListener(this, Onload);
		}

		public override void SyncData(IDataStore dataStore)
		{
		}

		private void Onload(CampaignGameStarter cGame)
		{
			HeroFix();
		}

		private void HeroFix()
		{
			//遍历所有英雄
			for (int i = Hero.All.Count - 1; i >= 0; i--)
			{
				// The loop counts down from the end, so indices stay valid if unregistering
				// removes entries from Hero.All.
				Hero hero = Hero.All[i];
				//如果是玩家氏族中未见过、非玩家、无血脉的英雄，则认为他难以被接触（无际遇代码）
				if (hero.Clan != null && hero.Clan.Leader.IsHumanPlayerCharacter && !hero.HasMet && !hero.IsHumanPlayerCharacter && hero.Children.Count == 0 && hero.Mother == null && hero.Father == null)
				{
					//直接扬了他
					hero.StayingInSettlementOfNotable = null;
					// Both the notable settlement link and the clan are cleared before the hero is
					// unregistered, so the hero is no longer listed there.
					hero.Clan = null;
					Game.Current.ObjectManager.UnregisterObject(hero);
				}
				//如果是半空的流浪者，直接扬了他
				if (hero.IsWanderer && hero.HeroDeveloper.GetTotalSkillPoints() == 0)
				{
					// This test is separate from the one above, so a hero that matches both tests
					// reaches UnregisterObject twice.
					Game.Current.ObjectManager.UnregisterObject(hero);
				}
			}
		}
	}
	internal class UCAIBehavior : CampaignBehaviorBase
	{
		//AI搜索城镇，招募流浪者并分配军衔
		public override void RegisterEvents()
		{
			// Recruitment happens on entering a settlement, and equipping happens on leaving a
			// town.
			CampaignEvents.SettlementEntered.AddNonSerializedListener(this, OnSettlementEntered);
			CampaignEvents.OnSettlementLeftEvent.AddNonSerializedListener(this, OnSettlementLeft);
			CampaignEvents.OnGameLoadedEvent.AddNonSerializedListener(this, Init);
			// The daily rejoin runs after the day's other daily ticks.
			CampaignEvents.AfterDailyTickEvent.AddNonSerializedListener(this, UCCompanionsRejoin);
		}

		public override void SyncData(IDataStore dataStore)
		{
			// Only the role table is persisted; the equipment plans in AICompanions are rebuilt by
			// Init on every load.
			dataStore.SyncData("AI_Companions_Roles", ref AI_Companions_Roles);
		}

		public void Init(CampaignGameStarter g)
		{
			// The query is deferred, so each foreach below enumerates the clans and companions
			// again.
			IEnumerable<Hero> heroes = (from c in Clan.All
										where(!c.Leader.IsHumanPlayerCharacter)
										from Hero hero in c.Companions
										select hero);
			foreach (Hero h in heroes)
			{
				// Only wanderers get an equipment plan; other companions are still used for role
				// repair below.
				if (!h.IsWanderer) continue;
				// UpdateTime Zero is never later than CampaignTime.Now, so RefreshTemplate always
				// fills a new plan.
				UCHeroPlanner uhp = new UCHeroPlanner
				{
					UpdateTime = CampaignTime.Zero,
					weap = new ItemObject.ItemTypeEnum[4]
				};
				AICompanions.Add(h, RefreshTemplate(h, uhp));
			}
			// The role table is rebuilt from current assignments only when it is null after
			// loading.
			if (AI_Companions_Roles == null)
			{
				AI_Companions_Roles = new Dictionary<Hero, (Hero, PerkRole)>();
				foreach (Hero companion in heroes)
				{
					Fix_Roles(companion);
				}
			}
		}

		/// <summary>
		/// Records a (leader, role) entry for h and returns true, or returns false if a partyless
		/// hero gets no role. A hero already in a party is recorded with that party's leader, even
		/// if it holds no role (role None). Add throws if h is already a key, so callers check the
		/// table first.
		/// </summary>
		public bool Fix_Roles(Hero h)
		{
			PerkRole role = PerkRole.None;
			Hero leader = null;
			if (h.PartyBelongedTo != null)
			{ 
				leader = h.PartyBelongedTo.LeaderHero;
				// If the hero somehow holds several slots, the last matching check wins, with
				// engineer first.
				if (h.PartyBelongedTo.Surgeon == h) role = PerkRole.Surgeon;
				if (h.PartyBelongedTo.Scout == h) role = PerkRole.Scout;
				if (h.PartyBelongedTo.Quartermaster == h) role = PerkRole.Quartermaster;
				if (h.PartyBelongedTo.Engineer == h) role = PerkRole.Engineer; 
			}
			else
			{
				// A partyless hero is matched on its single strictly highest skill among the four,
				// so ties give no role. Example: scouting 60, medicine 40, steward 30, engineering
				// 20 picks Scout.
				int s = h.GetSkillValue(DefaultSkills.Scouting);
				int m = h.GetSkillValue(DefaultSkills.Medicine);
				int w = h.GetSkillValue(DefaultSkills.Steward);
				int e = h.GetSkillValue(DefaultSkills.Engineering);
				foreach (Hero commander in h.Clan.CommanderHeroes)
				{
					// Commanders with no party, or whose party is at its role or clan limit, are
					// skipped. The first commander with a free matching slot and a lower own skill
					// is taken.
					if (commander.PartyBelongedTo == null || AIRecruitLimit(commander.PartyBelongedTo)) continue;
					if (s > m && s > w && s > e && commander.PartyBelongedTo.Scout == null && commander.GetSkillValue(DefaultSkills.Scouting) < s)
					{
						role = PerkRole.Scout;
						leader = commander;
						break;
					}
					if (m > s && m > w && m > e && commander.PartyBelongedTo.Surgeon == null && commander.GetSkillValue(DefaultSkills.Medicine) < m)
					{
						role = PerkRole.Surgeon;
						leader = commander;
						break;
					}
					if (w > s && w > m && w > e && commander.PartyBelongedTo.Quartermaster == null && commander.GetSkillValue(DefaultSkills.Steward) < w)
					{
						role = PerkRole.Quartermaster;
						leader = commander;
						break;
					}
					if (e > s && e > m && e > w && commander.PartyBelongedTo.Engineer == null && commander.GetSkillValue(DefaultSkills.Engineering) < e)
					{
						role = PerkRole.Engineer;
						leader = commander;
						break;
					}
				}
				//无可指派的职能时，返回未指派
				if (role == PerkRole.None) return false;
			}
			//记录职能
			AI_Companions_Roles.Add(h, (leader, role));
			return true;
		}

		private void OnSettlementEntered(MobileParty party, Settlement settlement, Hero hero)
		{
			//开始搜寻值得招募的英雄
			//检查队伍是否可由AI招募
			if (!CanAIRecruit(party)) return;
			//检查队伍容量是否已满
			if (AIRecruitLimit(party)) return;
			Clan clan = party.LeaderHero.Clan;
			PerkRole recruitRole = PerkRole.None;
			foreach (Hero h in settlement.HeroesWithoutParty)
			{
				if (!h.CanBeCompanion) continue;
				//是侦察兵并且友方领袖没有侦察兵时，概率选择该设置
				int s = h.GetSkillValue(DefaultSkills.Scouting);
				// A skill above 25 that beats the leader's is needed, plus a random roll in 0..100
				// that must exceed the leader's skill + 25. With a leader skill of 30 the roll
				// must exceed 55. A leader with 75 or more never recruits that role.
				if (party.Scout == null && s > 25 && s > party.LeaderHero.GetSkillValue(DefaultSkills.Scouting) && MBRandom.RandomFloatRanged(100) > party.LeaderHero.GetSkillValue(DefaultSkills.Scouting) + 25)
				{
					AddCompanionAction.Apply(clan, h);
					party.Scout = h;
					recruitRole = PerkRole.Scout;
				}
				//是医生并且领袖没有医生时，概率选设置
				int m = h.GetSkillValue(DefaultSkills.Medicine);
				// The recruitRole == None guard stops a hero already hired as scout from also
				// being tried for surgeon or later slots.
				if (recruitRole == PerkRole.None && party.Surgeon == null && m > 25 && m > party.LeaderHero.GetSkillValue(DefaultSkills.Medicine) && MBRandom.RandomFloatRanged(100) > party.LeaderHero.GetSkillValue(DefaultSkills.Medicine) + 25)
				{
					AddCompanionAction.Apply(clan, h);
					party.Surgeon = h;
					recruitRole = PerkRole.Surgeon;
				}
				//是总管并且领袖没有总管时，概率选择设置
				int w = h.GetSkillValue(DefaultSkills.Steward);
				if (recruitRole == PerkRole.None && party.Quartermaster == null && w > 25 && w > party.LeaderHero.GetSkillValue(DefaultSkills.Steward) && MBRandom.RandomFloatRanged(100) > party.LeaderHero.GetSkillValue(DefaultSkills.Steward) + 25)
				{
					AddCompanionAction.Apply(clan, h);
					party.Quartermaster = h;
					recruitRole = PerkRole.Quartermaster;
				}
				//是工匠并且领袖没有工匠时，概率选设置
				int e = h.GetSkillValue(DefaultSkills.Engineering);
				if (recruitRole == PerkRole.None && party.Engineer == null && e > 25 && e > party.LeaderHero.GetSkillValue(DefaultSkills.Engineering) && MBRandom.RandomFloatRanged(100) > party.LeaderHero.GetSkillValue(DefaultSkills.Engineering) + 25)
				{
					AddCompanionAction.Apply(clan, h);
					party.Engineer = h;
					recruitRole = PerkRole.Engineer;
				}
				// recruitRole is set at most once: a hero who takes one role is not tried for the
				// others, and the break below ends the search after the first recruit. So a lord
				// recruits no more than one hero per settlement visit.
				if (recruitRole != PerkRole.None)
				{
					//添加到AI管理表
					party.AddElementToMemberRoster(h.CharacterObject, 1);
					// The new recruit gets an equipment plan at once, with the same Zero start as
					// in Init.
					UCHeroPlanner uhp = new UCHeroPlanner
					{
						UpdateTime = CampaignTime.Zero,
						weap = new ItemObject.ItemTypeEnum[4]
					};
					// The indexer assignment overwrites any earlier plan or role for this hero
					// instead of throwing as Add would.
					AICompanions[h] = RefreshTemplate(h, uhp);
					//添加到角色管理表
					AI_Companions_Roles[h] = (party.LeaderHero, recruitRole);
					break;
				}
			}
		}
		//AI检查规划并装备队员
		void OnSettlementLeft(MobileParty party, Settlement settlement)
		{
			//检查队伍属性
			if (!CanAIRecruit(party) || !settlement.IsTown) return;
			//检查有没有职能队员
			if (party.Engineer == null && party.Scout == null && party.Surgeon == null && party.Quartermaster == null) return;
			// Only clan companions now in this party are re-equipped, and only those that have a
			// plan in AICompanions.
			Clan clan = party.LeaderHero.Clan;
			//纠正领袖持金
			if (party.LeaderHero != clan.Leader && party.LeaderHero.Gold > 0)
			{
				// The party leader's gold is moved whole to the clan leader, leaving the party
				// leader at zero.
				clan.Leader.Gold += party.LeaderHero.Gold;
				party.LeaderHero.Gold = 0;
			}
			//在城镇中交易
			UCAITrade trade = new UCAITrade(settlement);
			//重新选定值得关注的队员
			foreach (Hero h in clan.Companions)
			{
				//必须在本队伍中
				if (h.PartyBelongedTo != party) continue;
				//更新武器并装备
				if (AICompanions.ContainsKey(h)) trade.UpgradeToTemplate(h, AICompanions[h]);
			}
		}
		//每日让离队的AI同伴重新加入其记录的队伍
		public void UCCompanionsRejoin()
		{
			foreach (Hero h in Clan.All.Where(c => !c.Leader.IsHumanPlayerCharacter).SelectMany(c => c.Companions))
			{
				// Only companions outside any party and not held prisoner are handled; those
				// already in a party keep their place.
				if (h.PartyBelongedTo != null || h.IsPrisoner) continue;
				//首次加入的角色，先检查角色表；
				//没有的话，刷新角色
				if (!AI_Companions_Roles.ContainsKey(h))
				{
					// A hero with no record gets one here but is not moved into a party until a
					// later daily tick. If no role fits, the hero is tried again the next day.
					Fix_Roles(h);
					continue;
				}
				//有值的话就尝试重新加入队伍
				if (AI_Companions_Roles[h].Item1.PartyBelongedTo == null) continue;
				// The recorded leader must still lead a party; otherwise the hero waits. A None
				// role just joins the party without taking a slot.
				AI_Companions_Roles[h].Item1.PartyBelongedTo.AddElementToMemberRoster(h.CharacterObject, 1);
				if (AI_Companions_Roles[h].Item2 == PerkRole.Scout) AI_Companions_Roles[h].Item1.PartyBelongedTo.Scout = h;
				else if (AI_Companions_Roles[h].Item2 == PerkRole.Surgeon) AI_Companions_Roles[h].Item1.PartyBelongedTo.Surgeon = h;
				else if (AI_Companions_Roles[h].Item2 == PerkRole.Engineer) AI_Companions_Roles[h].Item1.PartyBelongedTo.Engineer = h;
				else if (AI_Companions_Roles[h].Item2 == PerkRole.Quartermaster) AI_Companions_Roles[h].Item1.PartyBelongedTo.Quartermaster = h;
			}
		}
		//判断AI是否具备管理能力
		//条件：非商队、有领袖、为NPC、真实氏族AI等
		private bool CanAIRecruit(MobileParty party)
		{
			//检查队伍，及是否为AI属于的真实氏族
			if (party == null) return false;
			// Caravans, parties without a leader, player-led parties and parties of leaderless or
			// player clans are excluded.
			if (party.IsCaravan || party.LeaderHero == null || party.LeaderHero.IsHumanPlayerCharacter || party.LeaderHero.Clan == null || party.LeaderHero.Clan.Leader.IsHumanPlayerCharacter) return false;
			return true;
		}
		//队伍容纳判断
		private bool AIRecruitLimit(MobileParty party)
		{
			//判断氏族人数上限
			Clan clan = party.LeaderHero.Clan;
			// Returns true when the party can take no more: the clan is at its companion limit, or
			// all four role slots are filled.
			if (clan.Companions.Count >= clan.CompanionLimit) return true;
			//判断职能是否已满
			int roleCount = Convert.ToInt32(party.Scout != null) + Convert.ToInt32(party.Surgeon != null)
				 + Convert.ToInt32(party.Engineer != null) + Convert.ToInt32(party.Quartermaster != null);
			if (roleCount >= 4) return true;
			//指挥官较多时，每队最多两个职能
			if (clan.CommanderHeroes.Count * 2 > clan.CompanionLimit && roleCount >= 2) return true;
			return false;
		}
		//规划AI应该怎样装备
		private UCHeroPlanner RefreshTemplate(Hero h, UCHeroPlanner uhp)
		{
			//未到更新时间则不刷新
			if (uhp.UpdateTime > CampaignTime.Now) return uhp;
			//准备执行内容
			HeroDeveloper hd = h.HeroDeveloper;
			// Each score is -10 + 30 × focus + 10 × the linked attribute. Example: focus 2 and
			// endurance 5 give -10 + 60 + 50 = 100 for athletics.
			Dictionary<SkillObject, int> skillScores = new Dictionary<SkillObject, int>
		{
			{
				DefaultSkills.Athletics,
				-10 + 30 * hd.GetFocus(DefaultSkills.Athletics) + 10 * h.GetAttributeValue(CharacterAttributesEnum.Endurance)
			},
			{
				DefaultSkills.Riding,
				-10 + 30 * hd.GetFocus(DefaultSkills.Riding) + 10 * h.GetAttributeValue(CharacterAttributesEnum.Endurance)
			},
			{
				DefaultSkills.OneHanded,
				-10 + 30 * hd.GetFocus(DefaultSkills.OneHanded) + 10 * h.GetAttributeValue(CharacterAttributesEnum.Vigor)
			},
			{
				DefaultSkills.TwoHanded,
				-10 + 30 * hd.GetFocus(DefaultSkills.TwoHanded) + 10 * h.GetAttributeValue(CharacterAttributesEnum.Vigor)
			},
			{
				DefaultSkills.Polearm,
				-10 + 30 * hd.GetFocus(DefaultSkills.Polearm) + 10 * h.GetAttributeValue(CharacterAttributesEnum.Vigor)
			},
			{
				DefaultSkills.Bow,
				-10 + 30 * hd.GetFocus(DefaultSkills.Bow) + 10 * h.GetAttributeValue(CharacterAttributesEnum.Control)
			},
			{
				DefaultSkills.Crossbow,
				-10 + 30 * hd.GetFocus(DefaultSkills.Crossbow) + 10 * h.GetAttributeValue(CharacterAttributesEnum.Control)
			},
			{
				DefaultSkills.Throwing,
				-10 + 30 * hd.GetFocus(DefaultSkills.Throwing) + 10 * h.GetAttributeValue(CharacterAttributesEnum.Control)
			}};
			//判断是否骑乘
			if (h.Level <= 10)
			{
				// && binds tighter than ||, so a low-level hero stays on foot if the athletics
				// score is above 150, or if the riding score is below 30 and riding skill is below
				// 10.
				if (skillScores[DefaultSkills.Athletics] > 150 || skillScores[DefaultSkills.Riding] < 30 && h.GetSkillValue(DefaultSkills.Riding) < 10) uhp.mounted = false;
				else uhp.mounted = true;
			}
			else
			{
				// Above level 10 the hero stays on foot only when all three hold: a weak riding
				// score, riding skill below 50 and an athletics score above 160.
				if (skillScores[DefaultSkills.Riding] < 60 && h.GetSkillValue(DefaultSkills.Riding) < 50 && skillScores[DefaultSkills.Athletics] > 160) uhp.mounted = false;
				else uhp.mounted = true;
			}
			//按武器类型分配武器
			bool oneHanded = false, twoHanded = false, polearm = false, bow = false, crossbow = false, thrown = false;
			// The comparisons use >=, so ties set several flags. One melee flag and one ranged
			// flag are always true, because some score in each group is the largest.
			if (skillScores[DefaultSkills.OneHanded] >= skillScores[DefaultSkills.TwoHanded] && skillScores[DefaultSkills.OneHanded] >= skillScores[DefaultSkills.Polearm]) oneHanded = true;
			if (skillScores[DefaultSkills.TwoHanded] >= skillScores[DefaultSkills.OneHanded] && skillScores[DefaultSkills.TwoHanded] >= skillScores[DefaultSkills.Polearm]) twoHanded = true;
			if (skillScores[DefaultSkills.Polearm] >= skillScores[DefaultSkills.OneHanded] && skillScores[DefaultSkills.Polearm] >= skillScores[DefaultSkills.TwoHanded]) polearm = true;
			if (skillScores[DefaultSkills.Bow] >= skillScores[DefaultSkills.Crossbow] && skillScores[DefaultSkills.Bow] >= skillScores[DefaultSkills.Throwing]) bow = true;
			if (skillScores[DefaultSkills.Crossbow] >= skillScores[DefaultSkills.Bow] && skillScores[DefaultSkills.Crossbow] >= skillScores[DefaultSkills.Throwing]) crossbow = true;
			if (skillScores[DefaultSkills.Throwing] >= skillScores[DefaultSkills.Bow] && skillScores[DefaultSkills.Throwing] >= skillScores[DefaultSkills.Crossbow]) thrown = true;
			//按武器组合分配装备
			if (oneHanded && polearm && thrown)
			{
				// Sword, shield, polearm and throwing weapon fill all four slots, for a hero whose
				// one-handed, polearm and throwing scores each tie or lead their group.
				uhp.weap[0] = ItemObject.ItemTypeEnum.OneHandedWeapon;
				uhp.weap[1] = ItemObject.ItemTypeEnum.Shield;
				uhp.weap[2] = ItemObject.ItemTypeEnum.Polearm;
				uhp.weap[3] = ItemObject.ItemTypeEnum.Thrown;
				uhp.armorClass = 2;
			}
			else
			{
				// Slots 0-1 hold the ranged weapon and its ammo, with bow preferred over crossbow
				// and crossbow over thrown. One of these always applies.
				if (bow) { uhp.weap[0] = ItemObject.ItemTypeEnum.Bow; uhp.weap[1] = ItemObject.ItemTypeEnum.Arrows; }
				else if (crossbow) { uhp.weap[0] = ItemObject.ItemTypeEnum.Crossbow; uhp.weap[1] = ItemObject.ItemTypeEnum.Bolts; }
				else if (thrown) { uhp.weap[0] = ItemObject.ItemTypeEnum.Thrown; uhp.weap[1] = ItemObject.ItemTypeEnum.Thrown; }
				// Slots 2-3 hold melee gear, and armorClass rises from polearm and shield (1) to
				// one-handed and shield (2) to two-handed (3).
				if (polearm && twoHanded) { uhp.weap[2] = ItemObject.ItemTypeEnum.TwoHandedWeapon; uhp.weap[3] = ItemObject.ItemTypeEnum.Polearm; uhp.armorClass = 3; }
				else if (polearm) { uhp.weap[2] = ItemObject.ItemTypeEnum.Polearm; uhp.weap[3] = ItemObject.ItemTypeEnum.Shield; uhp.armorClass = 1; }
				else if (oneHanded) { uhp.weap[2] = ItemObject.ItemTypeEnum.OneHandedWeapon; uhp.weap[3] = ItemObject.ItemTypeEnum.Shield; uhp.armorClass = 2; }
				else
				{
					// Only the two-handed flag is set here, so slot 3 gets extra ammo or throwing
					// weapons matching the ranged choice.
					uhp.weap[2] = ItemObject.ItemTypeEnum.TwoHandedWeapon;
					uhp.armorClass = 3;
					if (bow) uhp.weap[3] = ItemObject.ItemTypeEnum.Arrows;
					else if (crossbow) uhp.weap[3] = ItemObject.ItemTypeEnum.Bolts;
					else if (thrown) uhp.weap[3] = ItemObject.ItemTypeEnum.Thrown;
				}
			}
			//增加装甲要求
			if (uhp.mounted) uhp.armorClass++;
			// The next refresh is due after as many days as GetSkillPointsRequiredForLevel returns
			// for the hero's current level.
			uhp.UpdateTime = CampaignTime.DaysFromNow(h.HeroDeveloper.GetSkillPointsRequiredForLevel(h.Level));
			// UCHeroPlanner is a struct, so callers must store this returned copy. The weap array
			// is a reference, so it is shared between copies.
			return uhp;
		}

		//AI同伴的装备规划
		public Dictionary<Hero, UCHeroPlanner> AICompanions = new Dictionary<Hero, UCHeroPlanner>();
		/// <summary>
		/// Maps each AI companion to the leader whose party it rejoins and the role it takes back
		/// there.
		/// </summary>
		public Dictionary<Hero, (Hero, PerkRole)> AI_Companions_Roles = new Dictionary<Hero, (Hero, PerkRole)>();
		//AI类
		public struct UCHeroPlanner
		{
			/// <summary>
			/// A plan is rebuilt only once CampaignTime.Now reaches this time.
			/// </summary>
			public CampaignTime UpdateTime;
			public bool mounted;
			public ItemObject.ItemTypeEnum[] weap;
			/// <summary>
			/// Armor level for the plan: 1 to 3 from the weapon mix, plus 1 when mounted.
			/// </summary>
			public int armorClass;
		}
		/// <summary>
		/// Registers the dictionary and tuple types of the role table with the save system, so
		/// SyncData can store it.
		/// </summary>
		public class UCAIBehaviorTypeDefiner : SaveableCampaignBehaviorTypeDefiner
		{
			public UCAIBehaviorTypeDefiner()
			: base(2059129628)
			{
			}
			protected override void DefineContainerDefinitions()
			{
				base.ConstructContainerDefinition(typeof(Dictionary<Hero, (Hero, PerkRole)>));
			}
			protected override void DefineGenericStructDefinitions()
			{
				base.ConstructGenericStructDefinition(typeof((Hero, PerkRole)));
			}
		}
	}
}
