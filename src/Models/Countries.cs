/*
 * Supplies a fixed catalogue of countries, each pairing a display name with a flag image loaded
 * from an embedded resource under iService.Resources.Images.Flags. Each country is a private
 * static getter that builds a new CountryListItem on every read, and the instance property
 * CountryList calls those getters in one collection initializer to return a new list. Nothing is
 * cached or shared: every read of CountryList allocates a fresh list, fresh items and fresh
 * ImageSource objects, so callers may sort or remove entries without affecting later reads.
 * Entries appear largely in the order of each flag file's two-letter name rather than of
 * CountryName, so Switzerland (ch.png) sits with the C countries and Germany (de.png) follows
 * Czech Republic.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
namespace iService.Models
{
	/// <summary>
	/// Has no fields and no constructor logic; an instance is needed only to reach CountryList,
	/// because the country getters below are private and static.
	/// </summary>
	public class Countries
	{
		/// <summary>
		/// Read-only instance property with no backing field and the sole public route to the
		/// entries below. Each access rebuilds the whole list, so reading it repeatedly, for
		/// example inside a loop, repeats all that allocation.
		/// </summary>
		public List<CountryListItem> CountryList
        {
			get
			{
				// The initializer evaluates the getters left to right, so list index follows the
				// order written here: Andorra is index 0 and Zimbabwe is last. Adding a country
				// needs both a getter below and its name here. A getter left out of this
				// initializer never reaches callers, and naming one twice yields two separate
				// items with equal contents.
				return new List<CountryListItem>(){Andorra, Afghanistan, AntiguaAndBarbuda,Albania, Armenia, Angola, Argentina, Austria, Australia, Azerbaijan,
                    BosniaAndHerzegovina, Barbados, Bangladesh, Belgium, BurkinaFaso, Bulgaria, Bahrain, Burundi, Benin, BruneiDarussalam, Bolivia, Brazil, Bahamas, Bhutan, Botswana, Belarus, Belize,
                    Canada, Cameroon, DemocraticRepublicoftheCongo, CentralAfricanRepublic, Congo, Switzerland, CotedIvoire, Chile, China, Colombia, CostaRica, Cuba, CapeVerde, Cyprus,
                    CzechRepublic, Germany,
                    Djibouti, Denmark, Dominica, DominicanRepublic, Algeria,
                    Ecuador, Estonia, Egypt, Eritrea, Spain, Ethiopia,
                    Finland, Fiji, Micronesia, France,
                    Gabon, UnitedKingdom, Grenada, Georgia, Ghana, Gambia, Guinea, EquatorialGuinea, Greece, Guatemala, GuineaBissau, Guyana,
                    Honduras, Croatia, Haiti, Hungary,
                    Indonesia, Ireland, Israel, India, Iraq, Iran, Iceland, Italy,
                    Jamaica, Jordan, Japan,
                    Kenya, Kyrgyzstan, Cambodia, Kiribati, Comoros, SaintKittsandNevis, NorthKorea, SouthKorea, Kuwait, Kazakhstan, Lao,
                    Lebanon, SaintLucia, Liechtenstein, SriLanka, Liberia, Lesotho, Lithuania, Luxembourg, Latvia, Libyan,
                    Morocco, Monaco, Moldova, Montenegro, Madagascar, MarshallIslands, Macedonia, Mali, Myanmar, Mongolia, Mauritania, Malta, Mauritius, Maldives, Malawi, Mexico, Malaysia, Mozambique,
                    Namibia, Niger, Nigeria, Nicaragua, Netherlands, Norway, Nepal, Nauru, NewZealand,
                    Oman,
                    Panama, Peru, PapuaNewGuinea, Philippines, Pakistan, Poland, Portugal, Palau, Paraguay,
                    Qatar,
                    Romania, Serbia, RussianFederation, Rwanda,
                    SaudiArabia, SolomonIslands, Seychelles, Sudan, Sweden, Singapore, Slovenia, Slovakia, SierraLeone, SanMarino, Senegal, Somalia, Suriname, SouthSudan, SaoTomeandPrincipe, ElSalvador, SyrianArabRepublic, Swaziland, Chad, Togo, Thailand, Tajikistan, TimorLeste, Turkmenistan, Tunisia, Tonga, Turkey, TrinidadandTobago, Tuvalu,
                    UnitedRepublicofTanzania, Ukraine, Uganda, UnitedArabEmirates, UnitedStatesofAmerica, Uruguay, Uzbekistan,
                    SaintVincentandtheGrenadines,
                    Venezuela, VietNam, Vanuatu,
                    Samoa,
                    Yemen,
                    SouthAfrica, Zambia, Zimbabwe};
			}
		}

        /// <summary>
        /// Private static getter, like every entry below. Each read builds a fresh CountryListItem
        /// with a new ImageSource, so two reads never return the same instance and reference
        /// equality between them fails.
        /// </summary>
        static CountryListItem Afghanistan
        {
            // The resource ID is the dotted path of the embedded image, and FromResource receives
            // only this string, so renaming or moving af.png breaks the lookup with no
            // compile-time error.
            get { return new CountryListItem
            {
                CountryName = "Afghanistan",
                Flag = ImageSource.FromResource("iService.Resources.Images.Flags.af.png")
            };
            }           
        }

        


        /// <summary>
        /// Flag file al.png; because the list follows flag-file order, Albania lands fourth in
        /// CountryList, after Antigua and Barbuda.
        /// </summary>
        static CountryListItem Albania
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Albania",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.al.png")
				};
			}
		}
       
        /// <summary>
        /// Its flag file is dz.png, so CountryList puts Algeria last in the D group, after
        /// Dominican Republic, rather than among the A countries.
        /// </summary>
        static CountryListItem Algeria
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Algeria",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.dz.png")
				};
			}
		}

        /// <summary>
        /// ad.png sorts first among the flag files, which is why Andorra, not Afghanistan, opens
        /// CountryList at index 0.
        /// </summary>
        static CountryListItem Andorra
        {
            get
            {
                return new CountryListItem
                {
                    CountryName = "Andorra",
                    Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ad.png")
                };
            }
        }

        /// <summary>
        /// ao.png places Angola between Armenia (am) and Argentina (ar) in CountryList.
        /// </summary>
        static CountryListItem Angola
        {
            get
            {
                return new CountryListItem
                {
                    CountryName = "Angola",
                    Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ao.png")
                };
            }
        }
        
        /// <summary>
        /// The property name differs from CountryName in spacing and case; a lookup by display name
        /// must use "Antigua and Barbuda".
        /// </summary>
        static CountryListItem AntiguaAndBarbuda
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Antigua and Barbuda",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ag.png")
				};
			}
		}
        /// <summary>
        /// ar.png comes before at.png, so Argentina precedes Austria in CountryList.
        /// </summary>
        static CountryListItem Argentina
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Argentina",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ar.png")
				};
			}
		}
        /// <summary>
        /// am.png orders Armenia ahead of Angola (ao) in CountryList, even though Angola sorts
        /// first by name.
        /// </summary>
        static CountryListItem Armenia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Armenia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.am.png")
				};
			}
		}


        /// <summary>
        /// au.png follows at.png, so CountryList lists Austria before Australia, the reverse of
        /// their order by name.
        /// </summary>
        static CountryListItem Australia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Australia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.au.png")
				};
			}
		}

        /// <summary>
        /// Paired with Australia above: Austria is index 7 and Australia index 8 in CountryList.
        /// </summary>
        static CountryListItem Austria
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Austria",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.at.png")
				};
			}
		}

        /// <summary>
        /// az.png is the last A flag, so Azerbaijan closes the A group at index 9 and Bosnia and
        /// Herzegovina (ba) follows.
        /// </summary>
        static CountryListItem Azerbaijan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Azerbaijan",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.az.png")
				};
			}
		}
        /// <summary>
        /// bs.png places Bahamas late in the B group, after Brazil and before Bhutan, although by
        /// name it would come first among the B countries.
        /// </summary>
        static CountryListItem Bahamas
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Bahamas",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bs.png")
				};
			}
		}

        /// <summary>
        /// bh.png puts Bahrain between Bulgaria (bg) and Burundi (bi) in CountryList.
        /// </summary>
        static CountryListItem Bahrain
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Bahrain",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bh.png")
				};
			}
		}
        
        /// <summary>
        /// bd.png places Bangladesh right after Barbados (bb) and before Belgium (be).
        /// </summary>
        static CountryListItem Bangladesh
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Bangladesh",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bd.png")
				};
			}
		}
        
        /// <summary>
        /// bb.png follows ba.png, so Barbados is the second B entry, right after Bosnia and
        /// Herzegovina.
        /// </summary>
        static CountryListItem Barbados
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Barbados",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bb.png")
				};
			}
		}

        /// <summary>
        /// by.png puts Belarus second to last in the B group, just before Belize (bz).
        /// </summary>
        static CountryListItem Belarus
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Belarus",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.by.png")
				};
			}
		}
        /// <summary>
        /// be.png places Belgium directly after Bangladesh in CountryList.
        /// </summary>
        static CountryListItem Belgium
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Belgium",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.be.png")
				};
			}
		}
        
        /// <summary>
        /// bz.png closes the B group; Canada (ca) follows it in CountryList.
        /// </summary>
        static CountryListItem Belize
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Belize",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bz.png")
				};
			}
		}
        
        /// <summary>
        /// bj.png sits between bi.png and bn.png, so Benin follows Burundi and precedes Brunei
        /// Darussalam.
        /// </summary>
        static CountryListItem Benin
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Benin",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bj.png")
				};
			}
		}

        /// <summary>
        /// bt.png orders Bhutan after Bahamas (bs) and before Botswana (bw).
        /// </summary>
        static CountryListItem Bhutan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Bhutan",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bt.png")
				};
			}
		}

        /// <summary>
        /// bo.png comes after bn.png, so Bolivia follows Brunei Darussalam.
        /// </summary>
        static CountryListItem Bolivia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Bolivia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bo.png")
				};
			}
		}

        /// <summary>
        /// CountryName spells out "and" in lowercase; the flag file ba.png opens the B group in
        /// CountryList.
        /// </summary>
        static CountryListItem BosniaAndHerzegovina
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Bosnia and Herzegovina",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ba.png")
				};
			}
		}

        /// <summary>
        /// bw.png places Botswana between Bhutan and Belarus.
        /// </summary>
        static CountryListItem Botswana
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Botswana",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bw.png")
				};
			}
		}

        /// <summary>
        /// br.png puts Brazil after Bolivia (bo) and before Bahamas (bs).
        /// </summary>
        static CountryListItem Brazil
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Brazil",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.br.png")
				};
			}
		}

        /// <summary>
        /// CountryName is "Brunei Darussalam", so an equality check against "Brunei" alone fails.
        /// </summary>
        static CountryListItem BruneiDarussalam
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Brunei Darussalam",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bn.png")
				};
			}
		}

        /// <summary>
        /// bg.png puts Bulgaria between Burkina Faso (bf) and Bahrain (bh).
        /// </summary>
        static CountryListItem Bulgaria
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Bulgaria",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bg.png")
				};
			}
		}

        /// <summary>
        /// CountryName has a space the property name lacks; bf.png places it right after Belgium.
        /// </summary>
        static CountryListItem BurkinaFaso
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Burkina Faso",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bf.png")
				};
			}
		}

        /// <summary>
        /// bi.png places Burundi after Bahrain and before Benin.
        /// </summary>
        static CountryListItem Burundi
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Burundi",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.bi.png")
				};
			}
		}
        
        /// <summary>
        /// CountryName here is "Cambodia " with a trailing space, which any exact comparison or
        /// sort on the name will see. The flag file kh.png puts it in the K part of CountryList.
        /// </summary>
        static CountryListItem Cambodia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Cambodia ",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.kh.png")
				};
			}
		}
        
        /// <summary>
        /// Its flag is cm.png, yet CountryList places Cameroon second in the C group, right after
        /// Canada and before the Democratic Republic of the Congo (cd).
        /// </summary>
        static CountryListItem Cameroon
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Cameroon",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.cm.png")
				};
			}
		}
        
        /// <summary>
        /// ca.png opens the C group in CountryList, directly after Belize.
        /// </summary>
        static CountryListItem Canada
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Canada",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ca.png")
				};
			}
		}

        /// <summary>
        /// cv.png places Cape Verde after Cuba (cu) and before Cyprus (cy).
        /// </summary>
        static CountryListItem CapeVerde
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Cape Verde",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.cv.png")
				};
			}
		}

        /// <summary>
        /// cf.png puts the Central African Republic between the Democratic Republic of the Congo
        /// (cd) and Congo (cg).
        /// </summary>
        static CountryListItem CentralAfricanRepublic
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Central African Republic",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.cf.png")
				};
			}
		}
        
        /// <summary>
        /// Its flag is td.png, so Chad appears in CountryList after Swaziland and before Togo, not
        /// with the C countries.
        /// </summary>
        static CountryListItem Chad
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Chad",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.td.png")
				};
			}
		}
        
        /// <summary>
        /// cl.png puts Chile after Côte d'Ivoire (ci) and before China (cn).
        /// </summary>
        static CountryListItem Chile
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Chile",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.cl.png")
				};
			}
		}
        
        /// <summary>
        /// cn.png places China between Chile and Colombia in CountryList.
        /// </summary>
        static CountryListItem China
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "China",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.cn.png")
				};
			}
		}

        /// <summary>
        /// co.png places Colombia after China and before Costa Rica (cr).
        /// </summary>
        static CountryListItem Colombia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Colombia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.co.png")
				};
			}
		}

        /// <summary>
        /// CountryName is "Comoros " with a trailing space; the flag file km.png puts it in the K
        /// part of CountryList, between Kiribati and Saint Kitts and Nevis.
        /// </summary>
        static CountryListItem Comoros
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Comoros ",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.km.png")
				};
			}
		}

        /// <summary>
        /// A separate entry from DemocraticRepublicoftheCongo: CountryName "Congo" with cg.png
        /// versus the longer name with cd.png, so a substring match on "Congo" hits both.
        /// </summary>
        static CountryListItem Congo
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Congo",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.cg.png")
				};
			}
		}

        /// <summary>
        /// cr.png follows co.png, so Costa Rica comes right after Colombia.
        /// </summary>
        static CountryListItem CostaRica
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Costa Rica",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.cr.png")
				};
			}
		}
        
        /// <summary>
        /// CountryName contains the non-ASCII "ô" and an apostrophe while the property name has
        /// neither, so the source file's encoding must keep "ô" for the label to render as written;
        /// ci.png places it right after Switzerland.
        /// </summary>
        static CountryListItem CotedIvoire
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Côte d'Ivoire",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ci.png")
				};
			}
		}
        
        /// <summary>
        /// Its flag is hr.png, so Croatia appears among the H countries, between Honduras and
        /// Haiti.
        /// </summary>
        static CountryListItem Croatia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Croatia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.hr.png")
				};
			}
		}
        
        /// <summary>
        /// cu.png puts Cuba after Costa Rica and before Cape Verde.
        /// </summary>
        static CountryListItem Cuba
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Cuba",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.cu.png")
				};
			}
		}

        /// <summary>
        /// cy.png places Cyprus after Cape Verde and before Czech Republic.
        /// </summary>
        static CountryListItem Cyprus
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Cyprus",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.cy.png")
				};
			}
		}

        /// <summary>
        /// cz.png is the last C flag, so Germany (de) follows Czech Republic directly in
        /// CountryList.
        /// </summary>
        static CountryListItem CzechRepublic
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Czech Republic",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.cz.png")
				};
			}
		}

        /// <summary>
        /// CountryName is the full "Democratic Republic of the Congo"; cd.png places it third in
        /// the C group, between Cameroon and the Central African Republic, not among the D
        /// countries.
        /// </summary>
        static CountryListItem DemocraticRepublicoftheCongo
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Democratic Republic of the Congo",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.cd.png")
				};
			}
		}

        /// <summary>
        /// dk.png orders Denmark after Djibouti (dj) and before Dominica (dm).
        /// </summary>
        static CountryListItem Denmark
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Denmark",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.dk.png")
				};
			}
		}

        /// <summary>
        /// dj.png opens the D line of CountryList, right after Germany.
        /// </summary>
        static CountryListItem Djibouti
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Djibouti",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.dj.png")
				};
			}
		}

        /// <summary>
        /// Dominica and Dominican Republic are separate entries with dm.png and do.png; a prefix
        /// match on "Dominica" returns both.
        /// </summary>
        static CountryListItem Dominica
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Dominica",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.dm.png")
				};
			}
		}

        /// <summary>
        /// do.png comes before dz.png, so Dominican Republic is followed directly by Algeria.
        /// </summary>
        static CountryListItem DominicanRepublic
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Dominican Republic",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.do.png")
				};
			}
		}

        /// <summary>
        /// ec.png opens the E group, directly after Algeria.
        /// </summary>
        static CountryListItem Ecuador
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Ecuador",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ec.png")
				};
			}
		}

        /// <summary>
        /// eg.png comes after ee.png, so Egypt follows Estonia.
        /// </summary>
        static CountryListItem Egypt
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Egypt",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.eg.png")
				};
			}
		}

        /// <summary>
        /// Its flag is sv.png, so El Salvador appears in the S part of CountryList, after Sao Tome
        /// and Principe and before the Syrian Arab Republic.
        /// </summary>
        static CountryListItem ElSalvador
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "El Salvador",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sv.png")
				};
			}
		}
        
        /// <summary>
        /// gq.png places Equatorial Guinea among the G countries, between Guinea and Greece.
        /// </summary>
        static CountryListItem EquatorialGuinea
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Equatorial Guinea",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.gq.png")
				};
			}
		}
        
        /// <summary>
        /// er.png sits between eg.png and es.png: Eritrea follows Egypt and precedes Spain.
        /// </summary>
        static CountryListItem Eritrea
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Eritrea",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.er.png")
				};
			}
		}
        
        /// <summary>
        /// ee.png puts Estonia second in the E group, after Ecuador.
        /// </summary>
        static CountryListItem Estonia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Estonia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ee.png")
				};
			}
		}

        /// <summary>
        /// et.png closes the E group; Finland (fi) follows.
        /// </summary>
        static CountryListItem Ethiopia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Ethiopia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.et.png")
				};
			}
		}

        /// <summary>
        /// fj.png comes after fi.png, so Fiji follows Finland.
        /// </summary>
        static CountryListItem Fiji
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Fiji",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.fj.png")
				};
			}
		}

        /// <summary>
        /// fi.png opens the F group, right after Ethiopia.
        /// </summary>
        static CountryListItem Finland
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Finland",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.fi.png")
				};
			}
		}
        
        /// <summary>
        /// fr.png closes the F group, after Micronesia (fm); Gabon (ga) follows.
        /// </summary>
        static CountryListItem France
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "France",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.fr.png")
				};
			}
		}
        
        /// <summary>
        /// ga.png opens the G group, so Gabon immediately precedes the United Kingdom (gb).
        /// </summary>
        static CountryListItem Gabon
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Gabon",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ga.png")
				};
			}
		}

        /// <summary>
        /// gm.png places Gambia after Ghana (gh) and before Guinea (gn).
        /// </summary>
        static CountryListItem Gambia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Gambia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.gm.png")
				};
			}
		}

        /// <summary>
        /// ge.png places Georgia between Grenada (gd) and Ghana (gh).
        /// </summary>
        static CountryListItem Georgia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Georgia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ge.png")
				};
			}
		}

        /// <summary>
        /// Its flag is de.png, which is why Germany sits right after Czech Republic rather than
        /// among the G countries.
        /// </summary>
        static CountryListItem Germany
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Germany",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.de.png")
				};
			}
		}
  
        /// <summary>
        /// gh.png follows ge.png, so Ghana comes after Georgia.
        /// </summary>
        static CountryListItem Ghana
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Ghana",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.gh.png")
				};
			}
		}

        /// <summary>
        /// gr.png follows gq.png, so Greece comes after Equatorial Guinea.
        /// </summary>
        static CountryListItem Greece
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Greece",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.gr.png")
				};
			}
		}
        
        /// <summary>
        /// gd.png puts Grenada right after the United Kingdom (gb).
        /// </summary>
        static CountryListItem Grenada
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Grenada",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.gd.png")
				};
			}
		}

        /// <summary>
        /// gt.png places Guatemala after Greece and before Guinea-Bissau (gw).
        /// </summary>
        static CountryListItem Guatemala
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Guatemala",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.gt.png")
				};
			}
		}

        /// <summary>
        /// Guinea, Equatorial Guinea, Guinea-Bissau and Papua New Guinea all contain "Guinea" in
        /// CountryName; only this entry equals it exactly.
        /// </summary>
        static CountryListItem Guinea
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Guinea",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.gn.png")
				};
			}
		}

        /// <summary>
        /// CountryName uses a hyphen that the property name drops; gw.png places it between
        /// Guatemala and Guyana.
        /// </summary>
        static CountryListItem GuineaBissau
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Guinea-Bissau",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.gw.png")
				};
			}
		}

        /// <summary>
        /// gy.png closes the G group; Honduras (hn) follows.
        /// </summary>
        static CountryListItem Guyana
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Guyana",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.gy.png")
				};
			}
		}

        /// <summary>
        /// ht.png places Haiti after Croatia (hr) and before Hungary (hu).
        /// </summary>
        static CountryListItem Haiti
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Haiti",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ht.png")
				};
			}
		}

        /// <summary>
        /// hn.png opens the H group, directly after Guyana.
        /// </summary>
        static CountryListItem Honduras
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Honduras",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.hn.png")
				};
			}
		}

        /// <summary>
        /// hu.png closes the H group; Indonesia (id) follows.
        /// </summary>
        static CountryListItem Hungary
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Hungary",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.hu.png")
				};
			}
		}

        static CountryListItem Iceland
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Iceland ",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.is.png")
				};
			}
		}

        /// <summary>
        /// in.png places India after Israel (il) and before Iraq (iq).
        /// </summary>
        static CountryListItem India
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "India",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.in.png")
				};
			}
		}
        
        static CountryListItem Indonesia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Indonesia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.id.png")
				};
			}
		}

        /// <summary>
        /// ir.png comes after iq.png, so Iran follows Iraq, the reverse of their order by name.
        /// </summary>
        static CountryListItem Iran
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Iran",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ir.png")
				};

			}
		}
        
        /// <summary>
        /// iq.png places Iraq between India and Iran.
        /// </summary>
        static CountryListItem Iraq
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Iraq",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.iq.png")
				};
			}
		}
        
        /// <summary>
        /// ie.png places Ireland after Indonesia and before Israel.
        /// </summary>
        static CountryListItem Ireland
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Ireland",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ie.png")
				};
			}
		}
        
        /// <summary>
        /// il.png places Israel between Ireland and India.
        /// </summary>
        static CountryListItem Israel
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Israel",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.il.png")
				};
			}
		}
        
        static CountryListItem Italy
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Italy",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.it.png")
				};
			}
		}
        
        /// <summary>
        /// CountryName is "Jamaica " with a trailing space; jm.png opens the J group.
        /// </summary>
        static CountryListItem Jamaica
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Jamaica ",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.jm.png")
				};
			}
		}

        /// <summary>
        /// CountryName "Japan " ends in a space; jp.png makes Japan the last J entry, after Jordan
        /// (jo).
        /// </summary>
        static CountryListItem Japan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Japan ",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.jp.png")
				};
			}
		}

        /// <summary>
        /// jo.png sits between jm.png and jp.png, so Jordan follows Jamaica and precedes Japan.
        /// </summary>
        static CountryListItem Jordan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Jordan",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.jo.png")
				};
			}
		}

        /// <summary>
        /// kz.png puts Kazakhstan last among the K flags, just before Lao (la).
        /// </summary>
        static CountryListItem Kazakhstan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Kazakhstan",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.kz.png")
				};
			}
		}
        
        /// <summary>
        /// CountryName "Kenya " has a trailing space; ke.png opens the K group.
        /// </summary>
        static CountryListItem Kenya
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Kenya ",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ke.png")
				};
			}
		}

        /// <summary>
        /// CountryName "Kiribati " has a trailing space; ki.png places it after Cambodia (kh).
        /// </summary>
        static CountryListItem Kiribati
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Kiribati ",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ki.png")
				};
			}
		}
        
        /// <summary>
        /// kw.png puts Kuwait after the Republic of Korea (kr) and before Kazakhstan.
        /// </summary>
        static CountryListItem Kuwait
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Kuwait",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.kw.png")
				};
			}
		}
        
        /// <summary>
        /// CountryName "Kyrgyzstan " has a trailing space; kg.png places it second in the K group,
        /// after Kenya.
        /// </summary>
        static CountryListItem Kyrgyzstan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Kyrgyzstan ",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.kg.png")
				};
			}
		}
        
        /// <summary>
        /// The property name is short while CountryName is "Lao People's Democratic Republic",
        /// apostrophe included; la.png places it right after Kazakhstan, ahead of Lebanon.
        /// </summary>
        static CountryListItem Lao
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Lao People's Democratic Republic",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.la.png")
				};
			}
		}
        
        /// <summary>
        /// lv.png places Latvia after Luxembourg (lu) and before Libyan Arab Jamahiriya (ly).
        /// </summary>
        static CountryListItem Latvia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Latvia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.lv.png")
				};
			}
		}

        /// <summary>
        /// lb.png comes right after la.png, so Lebanon follows Lao.
        /// </summary>
        static CountryListItem Lebanon
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Lebanon",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.lb.png")
				};
			}
		}
        
        /// <summary>
        /// ls.png puts Lesotho after Liberia (lr) and before Lithuania (lt).
        /// </summary>
        static CountryListItem Lesotho
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Lesotho",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ls.png")
				};
			}
		}

        /// <summary>
        /// lr.png places Liberia between Sri Lanka (lk) and Lesotho.
        /// </summary>
        static CountryListItem Liberia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Liberia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.lr.png")
				};
			}
		}
        
        /// <summary>
        /// The property name is one word while CountryName is "Libyan Arab Jamahiriya"; ly.png
        /// makes it the last L entry, before Morocco (ma).
        /// </summary>
        static CountryListItem Libyan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Libyan Arab Jamahiriya",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ly.png")
				};
			}
		}

        /// <summary>
        /// li.png places Liechtenstein after Saint Lucia (lc) and before Sri Lanka (lk).
        /// </summary>
        static CountryListItem Liechtenstein
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Liechtenstein",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.li.png")
				};
			}
		}

        /// <summary>
        /// lt.png places Lithuania between Lesotho and Luxembourg.
        /// </summary>
        static CountryListItem Lithuania
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Lithuania",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.lt.png")
				};
			}
		}
        
        /// <summary>
        /// lu.png places Luxembourg between Lithuania and Latvia.
        /// </summary>
        static CountryListItem Luxembourg
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Luxembourg",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.lu.png")
				};
			}
		}

        /// <summary>
        /// CountryName starts with "The", so a sort by name would put this entry among the T names,
        /// while CountryList keeps it with the M countries by its mk.png flag.
        /// </summary>
        static CountryListItem Macedonia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "The former Yugoslav Republic of Macedonia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mk.png")
				};
			}
		}
        
        /// <summary>
        /// mg.png places Madagascar after Montenegro (me) and before the Marshall Islands (mh).
        /// </summary>
        static CountryListItem Madagascar
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Madagascar",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mg.png")
				};
			}
		}

        /// <summary>
        /// mw.png places Malawi after the Maldives (mv) and before Mexico (mx).
        /// </summary>
        static CountryListItem Malawi
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Malawi",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mw.png")
				};
			}
		}
        
        /// <summary>
        /// my.png places Malaysia after Mexico and before Mozambique (mz).
        /// </summary>
        static CountryListItem Malaysia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Malaysia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.my.png")
				};
			}
		}
        
        /// <summary>
        /// mv.png places the Maldives between Mauritius (mu) and Malawi.
        /// </summary>
        static CountryListItem Maldives
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Maldives",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mv.png")
				};
			}
		}
        
        /// <summary>
        /// ml.png places Mali after Macedonia (mk) and before Myanmar (mm).
        /// </summary>
        static CountryListItem Mali
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Mali",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ml.png")
				};
			}
		}
        
        /// <summary>
        /// mt.png places Malta after Mauritania (mr) and before Mauritius.
        /// </summary>
        static CountryListItem Malta
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Malta",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mt.png")
				};
			}
		}

        /// <summary>
        /// mh.png places the Marshall Islands between Madagascar and Macedonia.
        /// </summary>
        static CountryListItem MarshallIslands
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Marshall Islands",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mh.png")
				};
			}
		}
        /// <summary>
        /// mr.png places Mauritania after Mongolia (mn) and before Malta.
        /// </summary>
        static CountryListItem Mauritania
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Mauritania",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mr.png")
				};
			}
		}
        
        /// <summary>
        /// mu.png places Mauritius after Malta and before the Maldives.
        /// </summary>
        static CountryListItem Mauritius
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Mauritius",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mu.png")
				};
			}
		}
        
        /// <summary>
        /// mx.png places Mexico between Malawi and Malaysia.
        /// </summary>
        static CountryListItem Mexico
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Mexico",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mx.png")
				};
			}
		}
        
        /// <summary>
        /// Its flag is fm.png, so Micronesia appears among the F countries, between Fiji and
        /// France.
        /// </summary>
        static CountryListItem Micronesia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Micronesia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.fm.png")
				};
			}
		}
        
        /// <summary>
        /// CountryName is "Republic of Moldova", so a prefix match on "Moldova" fails; md.png
        /// places it right after Monaco.
        /// </summary>
        static CountryListItem Moldova
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Republic of Moldova",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.md.png")
				};
			}
		}
        
        /// <summary>
        /// mc.png places Monaco second in the M group, after Morocco (ma).
        /// </summary>
        static CountryListItem Monaco
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Monaco",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mc.png")
				};
			}
		}

        /// <summary>
        /// mn.png places Mongolia right after Myanmar (mm).
        /// </summary>
        static CountryListItem Mongolia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Mongolia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mn.png")
				};
			}
		}
        
        /// <summary>
        /// me.png places Montenegro right after the Republic of Moldova.
        /// </summary>
        static CountryListItem Montenegro
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Montenegro",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.me.png")
				};
			}
		}
        
        /// <summary>
        /// ma.png opens the M group, directly after Libyan Arab Jamahiriya.
        /// </summary>
        static CountryListItem Morocco
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Morocco",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ma.png")
				};
			}
		}
        
        /// <summary>
        /// mz.png closes the M group; Namibia (na) follows.
        /// </summary>
        static CountryListItem Mozambique
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Mozambique",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mz.png")
				};
			}
		}
        
        /// <summary>
        /// mm.png places Myanmar between Mali and Mongolia.
        /// </summary>
        static CountryListItem Myanmar
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Myanmar",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.mm.png")
				};
			}
		}
        
        /// <summary>
        /// na.png opens the N group, right after Mozambique.
        /// </summary>
        static CountryListItem Namibia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Namibia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.na.png")
				};
			}
		}

        /// <summary>
        /// nr.png places Nauru after Nepal (np) and before New Zealand (nz).
        /// </summary>
        static CountryListItem Nauru
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Nauru",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.nr.png")
				};
			}
		}
        
        /// <summary>
        /// np.png places Nepal between Norway (no) and Nauru.
        /// </summary>
        static CountryListItem Nepal
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Nepal",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.np.png")
				};
			}
		}
        
        /// <summary>
        /// nl.png places the Netherlands after Nicaragua (ni) and before Norway.
        /// </summary>
        static CountryListItem Netherlands
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Netherlands",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.nl.png")
				};
			}
		}
        
        /// <summary>
        /// nz.png closes the N group; Oman (om) follows.
        /// </summary>
        static CountryListItem NewZealand
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "New Zealand",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.nz.png")
				};
			}
		}
        
        /// <summary>
        /// ni.png places Nicaragua right after Nigeria (ng).
        /// </summary>
        static CountryListItem Nicaragua
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Nicaragua",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ni.png")
				};
			}
		}
        
        /// <summary>
        /// Niger and Nigeria are separate entries, so a prefix match on "Niger" returns both;
        /// ne.png puts Niger first.
        /// </summary>
        static CountryListItem Niger
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Niger",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ne.png")
				};
			}
		}

        /// <summary>
        /// ng.png follows ne.png, so Nigeria comes right after Niger.
        /// </summary>
        static CountryListItem Nigeria
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Nigeria",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ng.png")
				};
			}
		}

        /// <summary>
        /// CountryName is "Democratic People's Republic of Korea", so the word "North" from the
        /// property name never appears in the display text; kp.png places it between Saint Kitts
        /// and Nevis (kn) and the Republic of Korea (kr).
        /// </summary>
        static CountryListItem NorthKorea
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Democratic People's Republic of Korea",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.kp.png")
				};
			}
		}

        /// <summary>
        /// no.png places Norway between the Netherlands and Nepal.
        /// </summary>
        static CountryListItem Norway
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Norway",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.no.png")
				};
			}
		}
        
        /// <summary>
        /// om.png makes Oman the only O entry; Panama (pa) follows.
        /// </summary>
        static CountryListItem Oman
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Oman",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.om.png")
				};
			}
		}
        
        /// <summary>
        /// pk.png places Pakistan after the Philippines (ph) and before Poland (pl).
        /// </summary>
        static CountryListItem Pakistan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Pakistan",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.pk.png")
				};
			}
		}

        /// <summary>
        /// pw.png places Palau after Portugal (pt) and before Paraguay (py).
        /// </summary>
        static CountryListItem Palau
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Palau",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.pw.png")
				};
			}
		}
        
        /// <summary>
        /// pa.png opens the P group, right after Oman.
        /// </summary>
        static CountryListItem Panama
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Panama",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.pa.png")
				};
			}
		}
        
        /// <summary>
        /// pg.png places Papua New Guinea between Peru (pe) and the Philippines.
        /// </summary>
        static CountryListItem PapuaNewGuinea
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Papua New Guinea",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.pg.png")
				};
			}
		}

        /// <summary>
        /// py.png closes the P group; Qatar (qa) follows.
        /// </summary>
        static CountryListItem Paraguay
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Paraguay",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.py.png")
				};
			}
		}

        /// <summary>
        /// pe.png follows pa.png, so Peru comes right after Panama.
        /// </summary>
        static CountryListItem Peru
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Peru",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.pe.png")
				};
			}
		}

        /// <summary>
        /// ph.png places the Philippines after Papua New Guinea and before Pakistan.
        /// </summary>
        static CountryListItem Philippines
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Philippines",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ph.png")
				};
			}
		}
        
        /// <summary>
        /// pl.png places Poland between Pakistan and Portugal.
        /// </summary>
        static CountryListItem Poland
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Poland",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.pl.png")
				};
			}
		}
        
        /// <summary>
        /// pt.png places Portugal after Poland and before Palau.
        /// </summary>
        static CountryListItem Portugal
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Portugal",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.pt.png")
				};
			}
		}

        /// <summary>
        /// qa.png makes Qatar the only Q entry in CountryList.
        /// </summary>
        static CountryListItem Qatar
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Qatar",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.qa.png")
				};
			}
		}
        
        /// <summary>
        /// ro.png opens the R group, directly after Qatar.
        /// </summary>
        static CountryListItem Romania
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Romania",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ro.png")
				};
			}
		}

        /// <summary>
        /// CountryName is "Russian Federation"; ru.png places it right after Serbia (rs).
        /// </summary>
        static CountryListItem RussianFederation
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Russian Federation",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ru.png")
				};
			}
		}
        
        /// <summary>
        /// rw.png closes the R group; Saudi Arabia (sa) follows.
        /// </summary>
        static CountryListItem Rwanda
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Rwanda",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.rw.png")
				};
			}
		}
        
        /// <summary>
        /// Its flag is kn.png, so Saint Kitts and Nevis sits among the K countries, between Comoros
        /// and the Democratic People's Republic of Korea.
        /// </summary>
        static CountryListItem SaintKittsandNevis
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Saint Kitts and Nevis",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.kn.png")
				};
			}
		}
        
        /// <summary>
        /// lc.png places Saint Lucia among the L countries, between Lebanon and Liechtenstein.
        /// </summary>
        static CountryListItem SaintLucia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Saint Lucia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.lc.png")
				};
			}
		}

        /// <summary>
        /// vc.png places this entry on its own line directly before Venezuela (ve), after
        /// Uzbekistan.
        /// </summary>
        static CountryListItem SaintVincentandtheGrenadines
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Saint Vincent and the Grenadines",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.vc.png")
				};
			}
		}

        /// <summary>
        /// Its flag is ws.png, so Samoa sits alone between Vanuatu (vu) and Yemen (ye).
        /// </summary>
        static CountryListItem Samoa
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Samoa",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ws.png")
				};
			}
		}
        
        /// <summary>
        /// sm.png places San Marino after Sierra Leone (sl) and before Senegal (sn).
        /// </summary>
        static CountryListItem SanMarino
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "San Marino",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sm.png")
				};
			}
		}

        /// <summary>
        /// CountryName is plain ASCII "Sao Tome and Principe", so a search typed with accented
        /// letters does not match it; st.png places it after South Sudan (ss).
        /// </summary>
        static CountryListItem SaoTomeandPrincipe
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Sao Tome and Principe",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.st.png")
				};
			}
		}

        /// <summary>
        /// sa.png opens the S group, right after Rwanda.
        /// </summary>
        static CountryListItem SaudiArabia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Saudi Arabia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sa.png")
				};
			}
		}

        /// <summary>
        /// sn.png places Senegal between San Marino and Somalia (so).
        /// </summary>
        static CountryListItem Senegal
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Senegal",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sn.png")
				};
			}
		}
        
        /// <summary>
        /// Its flag is rs.png, so Serbia sits in the R group between Romania and the Russian
        /// Federation.
        /// </summary>
        static CountryListItem Serbia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Serbia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.rs.png")
				};
			}
		}
        
        /// <summary>
        /// sc.png places Seychelles after the Solomon Islands (sb) and before Sudan (sd).
        /// </summary>
        static CountryListItem Seychelles
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Seychelles",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sc.png")
				};
			}
		}
        
        /// <summary>
        /// sl.png places Sierra Leone between Slovakia (sk) and San Marino.
        /// </summary>
        static CountryListItem SierraLeone
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Sierra Leone",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sl.png")
				};
			}
		}
        
        /// <summary>
        /// sg.png places Singapore after Sweden (se) and before Slovenia (si).
        /// </summary>
        static CountryListItem Singapore
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Singapore",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sg.png")
				};
			}
		}
        
        /// <summary>
        /// sk.png follows si.png, so Slovakia comes after Slovenia, the reverse of their order by
        /// name.
        /// </summary>
        static CountryListItem Slovakia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Slovakia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sk.png")
				};
			}
		}

        /// <summary>
        /// si.png places Slovenia right after Singapore.
        /// </summary>
        static CountryListItem Slovenia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Slovenia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.si.png")
				};
			}
		}

        /// <summary>
        /// sb.png places the Solomon Islands second in the S group, after Saudi Arabia.
        /// </summary>
        static CountryListItem SolomonIslands
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Solomon Islands",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sb.png")
				};
			}
		}

        /// <summary>
        /// so.png places Somalia between Senegal and Suriname (sr).
        /// </summary>
        static CountryListItem Somalia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Somalia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.so.png")
				};
			}
		}

        /// <summary>
        /// Its flag is za.png, so South Africa appears in the last group of CountryList, ahead of
        /// Zambia and Zimbabwe.
        /// </summary>
        static CountryListItem SouthAfrica
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "South Africa",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.za.png")
				};
			}
		}
        
        /// <summary>
        /// CountryName is "Republic of Korea"; a contains-check on "Korea" also matches the
        /// Democratic People's Republic of Korea entry, which kp.png places directly before this
        /// one (kr).
        /// </summary>
        static CountryListItem SouthKorea
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Republic of Korea",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.kr.png")
				};
			}
		}

        /// <summary>
        /// Sudan and South Sudan are separate entries, so "Sudan" as a substring matches both;
        /// ss.png places South Sudan after Suriname.
        /// </summary>
        static CountryListItem SouthSudan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "South Sudan",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ss.png")
				};
			}
		}

        /// <summary>
        /// Its flag is es.png, so Spain sits in the E group between Eritrea and Ethiopia.
        /// </summary>
        static CountryListItem Spain
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Spain",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.es.png")
				};
			}
		}

        /// <summary>
        /// lk.png places Sri Lanka among the L countries, after Liechtenstein.
        /// </summary>
        static CountryListItem SriLanka
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Sri Lanka",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.lk.png")
				};
			}
		}
        
        /// <summary>
        /// sd.png places Sudan after Seychelles and before Sweden (se).
        /// </summary>
        static CountryListItem Sudan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Sudan",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sd.png")
				};
			}
		}

        /// <summary>
        /// sr.png places Suriname after Somalia and before South Sudan.
        /// </summary>
        static CountryListItem Suriname
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Suriname",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sr.png")
				};
			}
		}

        /// <summary>
        /// sz.png places Swaziland right after the Syrian Arab Republic (sy) and before Chad (td).
        /// </summary>
        static CountryListItem Swaziland
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Swaziland",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sz.png")
				};
			}
		}

        /// <summary>
        /// se.png places Sweden between Sudan and Singapore.
        /// </summary>
        static CountryListItem Sweden
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Sweden",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.se.png")
				};
			}
		}
        
        /// <summary>
        /// Its flag is ch.png, so Switzerland appears among the C countries, between Congo and Côte
        /// d'Ivoire.
        /// </summary>
        static CountryListItem Switzerland
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Switzerland",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ch.png")
				};
			}
		}

        /// <summary>
        /// sy.png places the Syrian Arab Republic right after El Salvador (sv).
        /// </summary>
        static CountryListItem SyrianArabRepublic
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Syrian Arab Republic",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.sy.png")
				};
			}
		}
        
        /// <summary>
        /// tj.png places Tajikistan after Thailand (th) and before Timor-Leste (tl).
        /// </summary>
        static CountryListItem Tajikistan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Tajikistan",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.tj.png")
				};
			}
		}
       
        /// <summary>
        /// th.png places Thailand between Togo (tg) and Tajikistan.
        /// </summary>
        static CountryListItem Thailand
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Thailand",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.th.png")
				};
			}
		}

        /// <summary>
        /// CountryName uses a hyphen the property name lacks; tl.png places it between Tajikistan
        /// and Turkmenistan (tm).
        /// </summary>
        static CountryListItem TimorLeste
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Timor-Leste",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.tl.png")
				};
			}
		}

        /// <summary>
        /// tg.png places Togo right after Chad (td).
        /// </summary>
        static CountryListItem Togo
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Togo",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.tg.png")
				};
			}
		}

        /// <summary>
        /// to.png places Tonga after Tunisia (tn) and before Turkey (tr).
        /// </summary>
        static CountryListItem Tonga
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Tonga",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.to.png")
				};
			}
		}

        /// <summary>
        /// tt.png places Trinidad and Tobago after Turkey and before Tuvalu (tv).
        /// </summary>
        static CountryListItem TrinidadandTobago
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Trinidad and Tobago",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.tt.png")
				};
			}
		}
        
        /// <summary>
        /// tn.png places Tunisia between Turkmenistan and Tonga.
        /// </summary>
        static CountryListItem Tunisia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Tunisia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.tn.png")
				};
			}
		}

        /// <summary>
        /// tr.png places Turkey between Tonga and Trinidad and Tobago.
        /// </summary>
        static CountryListItem Turkey
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Turkey",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.tr.png")
				};
			}
		}
        
        /// <summary>
        /// tm.png places Turkmenistan right after Timor-Leste.
        /// </summary>
        static CountryListItem Turkmenistan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Turkmenistan",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.tm.png")
				};
			}
		}

        /// <summary>
        /// tv.png ends the S and T run on its line of CountryList; the United Republic of Tanzania
        /// (tz) starts the next line.
        /// </summary>
        static CountryListItem Tuvalu
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Tuvalu",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.tv.png")
				};
			}
		}
                
        /// <summary>
        /// ug.png places Uganda after Ukraine (ua) and before the United Arab Emirates.
        /// </summary>
        static CountryListItem Uganda
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Uganda",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ug.png")
				};
			}
		}
        
        /// <summary>
        /// ua.png places Ukraine right after the United Republic of Tanzania.
        /// </summary>
        static CountryListItem Ukraine
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Ukraine",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ua.png")
				};
			}
		}

        /// <summary>
        /// Its flag is ae.png, yet CountryList lists the United Arab Emirates in the U run after
        /// Uganda, not among the A countries.
        /// </summary>
        static CountryListItem UnitedArabEmirates
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "United Arab Emirates",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ae.png")
				};
			}
		}

		/// <summary>
		/// Its flag is gb.png, so the United Kingdom appears in the G group right after Gabon; a
		/// search for a short form such as "UK" does not match this CountryName.
		/// </summary>
		static CountryListItem UnitedKingdom
		{
			get
			{
				return new CountryListItem
				{
					CountryName = "United Kingdom",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.gb.png")
				};
			}
		}

		/// <summary>
		/// Its flag is tz.png, yet it is placed first on the U line, ahead of Ukraine; because
		/// CountryName begins "United Republic", finding it by "Tanzania" needs a contains-check.
		/// </summary>
		static CountryListItem UnitedRepublicofTanzania
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "United Republic of Tanzania",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.tz.png")
				};
			}
		}
        
        /// <summary>
        /// us.png places it between the United Arab Emirates and Uruguay (uy); CountryName is the
        /// full "United States of America".
        /// </summary>
        static CountryListItem UnitedStatesofAmerica
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "United States of America",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.us.png")
				};
			}
		}

        /// <summary>
        /// uy.png places Uruguay between the United States of America and Uzbekistan.
        /// </summary>
        static CountryListItem Uruguay
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Uruguay",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.uy.png")
				};
			}
		}

        /// <summary>
        /// uz.png closes the U run; Saint Vincent and the Grenadines (vc) follows.
        /// </summary>
        static CountryListItem Uzbekistan
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Uzbekistan",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.uz.png")
				};
			}
		}
        
        /// <summary>
        /// vu.png places Vanuatu last on the V line, after Viet Nam (vn).
        /// </summary>
        static CountryListItem Vanuatu
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Vanuatu",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.vu.png")
				};
			}
		}

        /// <summary>
        /// ve.png places Venezuela right after Saint Vincent and the Grenadines.
        /// </summary>
        static CountryListItem Venezuela
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Venezuela",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ve.png")
				};
			}
		}
        
        /// <summary>
        /// CountryName splits the name into two words, "Viet Nam", matching the property name, so a
        /// search for "Vietnam" does not find it; vn.png follows ve.png.
        /// </summary>
        static CountryListItem VietNam
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Viet Nam",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.vn.png")
				};
			}
		}
        
        /// <summary>
        /// ye.png makes Yemen the only Y entry, between Samoa and South Africa.
        /// </summary>
        static CountryListItem Yemen
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Yemen",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.ye.png")
				};
			}
		}
        
        /// <summary>
        /// zm.png places Zambia right after South Africa (za).
        /// </summary>
        static CountryListItem Zambia
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Zambia",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.zm.png")
				};
			}
		}
        
        /// <summary>
        /// zw.png is the last name in the initializer, so Zimbabwe is the final element of every
        /// list CountryList returns.
        /// </summary>
        static CountryListItem Zimbabwe
        {
			get
			{
				return new CountryListItem
				{
					CountryName = "Zimbabwe",
					Flag = ImageSource.FromResource("iService.Resources.Images.Flags.zw.png")
				};
			}
		}

	}
}
