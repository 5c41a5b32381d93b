/*
 * Holds a fixed, private catalogue of product records keyed by numeric ID. Callers look a record
 * up with find, which falls back to a generic colour bulb record for any ID not listed. Each
 * record carries a base Kelvin range and an Upgrades string of colon-separated
 * "major.minor-min.max" entries. The range method combines the two, replacing the base range with
 * the last entry whose major/minor threshold the caller's pair reaches. Records never change once
 * built, and this code never modifies the catalogue after the static initializer fills it, so
 * lookups share it without locking.
 */
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.Devices
{
	/// <summary>
	/// Every property has a private setter assigned only in the constructor, and isLight is
	/// computed from Kind, so a record's values never change after it is built.
	/// </summary>
	public class LifxProduct
	{
		/// <summary>
		/// find searches this static catalogue linearly and returns the first entry whose ID
		/// matches, so if an ID appeared twice only the earlier entry could ever be returned. Names
		/// repeat across IDs (IDs 18 and 19 share one), so Name is not a key. Every relay entry
		/// carries 0 for both Kelvin bounds. Only range reads the Upgrades strings, and an entry
		/// with string.Empty keeps its base range for every major/minor pair.
		/// </summary>
		private static readonly List<LifxProduct> LifxProducts = new List<LifxProduct>
		{
			new LifxProduct(1, "LIFX Original 1000", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(2, "LIFX Color 650", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(3, "LIFX White 800 (Low Voltage)", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(10, "LIFX White 800 (High Voltage)", false, 2700, 6500, LifxKind.bulb, string.Empty),
			new LifxProduct(11, "LIFX White 900 BR30 (Low Voltage)", false, 2700, 6500, LifxKind.bulb, string.Empty),
			new LifxProduct(12, "LIFX Color 1000 BR30", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(13, "LIFX Color 1000", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(14, "LIFX Color 650 Square", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(15, "LIFX White 500 BR30", true, 2700, 6500, LifxKind.bulb, string.Empty),
			new LifxProduct(18, "LIFX White 900 BR30 (High Voltage)", false, 2700, 6500, LifxKind.bulb, string.Empty),
			new LifxProduct(19, "LIFX White 900 BR30 (High Voltage)", false, 2700, 6500, LifxKind.bulb, string.Empty),
			new LifxProduct(20, "LIFX Color 1000 Clean", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(21, "LIFX Color 1000 Clean", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(22, "LIFX Color 1000", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(23, "LIFX Color 1000", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(24, "LIFX Color 1000 BR30", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(25, "LIFX Color 1000 BR30", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(26, "LIFX A19", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(27, "LIFX Color 1000", true, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(28, "LIFX Color 1000 BR30", true, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(29, "LIFX Color 1000 BR30", true, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(30, "LIFX A19", true, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(31, "LIFX+ A19", true, 2500, 9000, LifxKind.zones, string.Empty),
			new LifxProduct(32, "LIFX+ A19", true, 2500, 9000, LifxKind.zones, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(33, "LIFX Downlight", true, 2500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(36, "LIFX Downlight", true, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(37, "LIFX Downlight", true, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(38, "LIFX Beam", true, 2500, 9000, LifxKind.zones, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(39, "LIFX Downlight White", false, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(40, "LIFX Downlight", true, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(43, "LIFX Color 1000", true, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(44, "LIFX Color 1000 BR30", true, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(45, "LIFX Color 1000 BR30", true, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(46, "LIFX A19", true, 2500, 9000, LifxKind.bulb, "1.22-2700.2700:1.30-2500.9000"),
			new LifxProduct(49, "LIFX Mini", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(50, "LIFX Mini Day and Dusk", false, 1500, 4000, LifxKind.bulb, "2.80-1800.1500:2.77-2200.4000"),
			new LifxProduct(51, "LIFX Mini White", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(52, "LIFX GU10", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(53, "LIFX GU10", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(54, "LIFX+ A19", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(55, "LIFX Tile", true, 2500, 9000, LifxKind.matrix, string.Empty),
			new LifxProduct(56, "LIFX Beam", true, 2500, 9000, LifxKind.zones, string.Empty),
			new LifxProduct(57, "LIFX Candle", true, 2500, 9000, LifxKind.matrix, "4.0-2700.2700:2.77-2500.9000"),
			new LifxProduct(59, "LIFX Mini", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(60, "LIFX Mini Day and Dusk", false, 1500, 4000, LifxKind.bulb, "2.80-1800.1500:2.77-2200.4000"),
			new LifxProduct(61, "LIFX Mini White", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(62, "LIFX A19", true, 2500, 9000, LifxKind.bulb, "4.0-2700.2700:2.77-2500.9000"),
			new LifxProduct(63, "LIFX BR30", true, 2500, 9000, LifxKind.bulb, "4.0-2700.2700:2.77-2500.9000"),
			new LifxProduct(64, "LIFX+ A19", true, 2500, 9000, LifxKind.bulb, "4.0-2700.2700:2.77-2500.9000"),
			new LifxProduct(65, "LIFX+ BR30", true, 2500, 9000, LifxKind.bulb, "4.0-2700.2700:2.77-2500.9000"),
			new LifxProduct(66, "LIFX Mini White", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(67, "LIFX Mini Day and Dusk", false, 2200, 6500, LifxKind.bulb, string.Empty),
			new LifxProduct(68, "LIFX Candle", true, 2500, 9000, LifxKind.matrix, "4.0-2700.2700:2.77-2500.9000"),
			new LifxProduct(70, "LIFX Switch", false, 0, 0, LifxKind.relay, string.Empty),
			new LifxProduct(71, "LIFX Switch", false, 0, 0, LifxKind.relay, string.Empty),
			new LifxProduct(72, "LIFX Clean", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(81, "LIFX Mini Day and Dusk", false, 2200, 6500, LifxKind.bulb, string.Empty),
			new LifxProduct(82, "LIFX Mini White USA", false, 2200, 2200, LifxKind.bulb, string.Empty),
			new LifxProduct(84, "LIFX Switch", false, 0, 0, LifxKind.relay, string.Empty),
			new LifxProduct(85, "LIFX One A19 Intl", false, 2000, 2000, LifxKind.bulb, string.Empty),
			new LifxProduct(86, "LIFX One A19 Intl", false, 2200, 2200, LifxKind.bulb, string.Empty),
			new LifxProduct(87, "LIFX Mini White Intl", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(88, "LIFX Mini White Intl", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(89, "LIFX Switch", false, 0, 0, LifxKind.relay, string.Empty),
			new LifxProduct(90, "LIFX Clean Intl", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(91, "LIFX A19 US", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(92, "LIFX BR30 US", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(93, "LIFX+ A19 US", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(94, "LIFX+ BR30 US", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(96, "LIFX Mini Day and Dusk", false, 2200, 6500, LifxKind.bulb, string.Empty),
			new LifxProduct(97, "LIFX Downlight USA", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(98, "LIFX Downlight Intl", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(99, "LIFX Downlight Intl", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(100, "LIFX Mini White USA", false, 2200, 2200, LifxKind.bulb, string.Empty),
			new LifxProduct(101, "LIFX One A19 Intl", false, 2000, 2000, LifxKind.bulb, string.Empty),
			new LifxProduct(102, "LIFX One A19 Intl", false, 2200, 2200, LifxKind.bulb, string.Empty),
			new LifxProduct(109, "LIFX A19 Intl", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(110, "LIFX BR30 Intl", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(111, "LIFX+ A19 Intl", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(112, "LIFX BR30 Intl", true, 2500, 9000, LifxKind.bulb, "2.80-2700.2700:2.77-2500.9000"),
			new LifxProduct(113, "LIFX Mini Night and Day US", false, 1500, 4000, LifxKind.bulb, "2.80-1800.1500:2.77-2200.4000"),
			new LifxProduct(114, "LIFX Mini Night and Day Intl", false, 1500, 4000, LifxKind.bulb, "2.80-1800.1500:2.77-2200.4000"),
			new LifxProduct(115, "LIFX Switch", false, 0, 0, LifxKind.relay, string.Empty),
			new LifxProduct(116, "LIFX Switch EU", false, 0, 0, LifxKind.relay, string.Empty),
			new LifxProduct(117, "LIFX+ A19", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(118, "LIFX+ A19", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(119, "LIFX Beam", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(120, "LIFX Beam", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(121, "LIFX Downlight", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(122, "LIFX Downlight", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(123, "LIFX Color US", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(124, "LIFX Color Intl", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(125, "LIFX White to Warm US", false, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(126, "LIFX White to Warm Intl", false, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(127, "LIFX White US", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(128, "LIFX White Intl", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(129, "LIFX Color US", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(130, "LIFX Color Intl", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(131, "LIFX White to Warm US", false, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(132, "LIFX White to Warm Intl", false, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(133, "LIFX White US", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(134, "LIFX White Intl", false, 2700, 2700, LifxKind.bulb, string.Empty),
			new LifxProduct(135, "LIFX GU10 US", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(136, "LIFX GU10 Intl", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(137, "LIFX Candle", true, 1500, 9000, LifxKind.matrix, string.Empty),
			new LifxProduct(138, "LIFX Candle", true, 1500, 9000, LifxKind.matrix, string.Empty),
			new LifxProduct(141, "LIFX Lightstrip US", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(142, "LIFX Lightstrip US", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(143, "LIFX Beam US", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(144, "LIFX Beam US", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(151, "LIFX Neon US", true, 1500, 9000, LifxKind.zones, string.Empty),
			new LifxProduct(152, "LIFX Neon US", true, 1500, 9000, LifxKind.zones, string.Empty),
			new LifxProduct(153, "LIFX A21 US", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(154, "LIFX BR30 US", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(155, "LIFX A21 Intl", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(156, "LIFX BR30 Intl", true, 1500, 9000, LifxKind.bulb, string.Empty),
			new LifxProduct(161, "LIFX Neon US", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(162, "LIFX Neon US", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(163, "LIFX Clean", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(164, "LIFX A21 Intl", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(165, "LIFX BR30 US", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(166, "LIFX A21 US", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(167, "LIFX BR30 Intl", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(168, "LIFX A21 Intl", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(169, "LIFX BR30 US", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(170, "LIFX BR30 US", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(171, "LIFX Z US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(172, "LIFX Z US", true, 1500, 9000, LifxKind.matrix, string.Empty),
			new LifxProduct(173, "LIFX Ceiling US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(174, "LIFX Ceiling US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(175, "LIFX Beam US", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(176, "LIFX Ceiling US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(177, "LIFX Ceiling US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(178, "LIFX A21 US", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(179, "LIFX A21 US", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(180, "LIFX A21 US", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(181, "LIFX A21 US", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(182, "LIFX A21 US", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(185, "LIFX Candle", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(186, "LIFX Tube US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(187, "LIFX BR30 Intl", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(188, "LIFX BR30 Intl", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(191, "LIFX Tileishly Intl", true, 2700, 6500, LifxKind.bulb, string.Empty),
			new LifxProduct(192, "LIFX Tileishly US", true, 2700, 6500, LifxKind.bulb, string.Empty),
			new LifxProduct(201, "LIFX Candle US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(202, "LIFX Candle Intl", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(203, "LIFX Beam US", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(204, "LIFX Beam US", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(205, "LIFX Lightstrip US", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(206, "LIFX Lightstrip US", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(207, "LIFX Neon US", true, 2500, 6500, LifxKind.zones, string.Empty),
			new LifxProduct(208, "LIFX Neon Intl", true, 2500, 6500, LifxKind.zones, string.Empty),
			new LifxProduct(211, "LIFX Ropelightish Intl", true, 2700, 6500, LifxKind.zones, string.Empty),
			new LifxProduct(213, "LIFX Permanent Outdoors US", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(214, "LIFX Permanent Outdoors Intl", true, 1500, 9000, LifxKind.zones, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(215, "LIFX Candle", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(216, "LIFX Tube US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(217, "LIFX Luna US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(218, "LIFX Luna Intl", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(219, "LIFX Permanent Outdoors US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(220, "LIFX Permanent Outdoors Intl", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(221, "LIFX Luna US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(222, "LIFX Luna Intl", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(223, "LIFX Downlight", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(224, "LIFX Downlight Gen2 EU", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(225, "LIFX BR30 US", true, 1500, 9000, LifxKind.bulb, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(226, "Default EU", false, 0, 0, LifxKind.relay, string.Empty),
			new LifxProduct(229, "LIFX Luna Intl", true, 1000, 10000, LifxKind.matrix, string.Empty),
			new LifxProduct(265, "LIFX Luna Intl", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(266, "LIFX Luna US", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(267, "LIFX Luna US", true, 1500, 9000, LifxKind.matrix, "4.0-2500.4000:4.0-1500.9000"),
			new LifxProduct(268, "LIFX Luna Intl", true, 1500, 9000, LifxKind.matrix, "2.77-2500.2700:2.80-1500.9000"),
			new LifxProduct(300, "LIFX Ropelightish Intl", true, 2700, 6500, LifxKind.zones, string.Empty)
		};
		/// <summary>
		/// find matches on this identifier. The IDs have gaps (nothing between 3 and 10), so an ID
		/// is not a position in the list.
		/// </summary>
		public int ID { get; private set; }
		/// <summary>
		/// Display text used by ToString. It is not unique across entries.
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// Selects the "Lights" or "White" label in ToString. find's fallback record sets it to
		/// true.
		/// </summary>
		public bool isColor { get; private set; }
		/// <summary>
		/// Lower bound of the base Kelvin range, which range returns when no Upgrades entry
		/// applies. It is 0 for relay entries.
		/// </summary>
		public int kelvinMin { get; private set; }
		/// <summary>
		/// Upper bound of the base range. It equals kelvinMin for fixed entries such as ID 51
		/// (2700–2700).
		/// </summary>
		public int kelvinMax { get; private set; }
		/// <summary>
		/// Decides isLight, and ToString prints it by its enum member name.
		/// </summary>
		public LifxKind Kind { get; private set; }
		/// <summary>
		/// Never null, because the constructor turns null into string.Empty. Only range parses it.
		/// </summary>
		public string Upgrades { get; private set; }
		/// <summary>
		/// Only the relay kind reports false here; bulb, zones and matrix entries all count as
		/// lights.
		/// </summary>
		public bool isLight { get { return Kind != LifxKind.relay; } }
		/// <summary>
		/// Starts from the base range, then walks the Upgrades entries in written order. Each entry
		/// whose threshold is at or below (major, minor) overwrites both outputs, so the last
		/// matching entry wins, not the one with the highest threshold. For ID 27,
		/// "1.22-2700.2700:1.30-2500.9000": range(1, 25) matches only the first entry and yields
		/// 2700–2700; range(1, 30) matches both and yields 2500–9000; range(1, 10) matches neither
		/// and keeps the base 2500–9000.
		/// </summary>
		public void range(int major, int minor, out int min, out int max)
		{
			// Both outputs are assigned before any parsing, so they hold the base range even when
			// every entry is skipped.
			min = kelvinMin;
			max = kelvinMax;
			// Entries are separated by ':'. Empty pieces are dropped, so an empty Upgrades string
			// leaves the base range unchanged.
			string[] entries = Upgrades.Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
			// Order matters. For "2.80-2700.2700:2.77-2500.9000", range(2, 80) matches both
			// entries: the first sets 2700–2700, and the second then overwrites it with 2500–9000.
			// range(2, 78) matches only the second entry and also gives 2500–9000.
			foreach (string entry in entries)
			{
				// Splitting on both '-' and '.' turns "1.22-2700.2700" into "1", "22", "2700",
				// "2700". The two separators are treated alike, so "1-22.2700.2700" parses the
				// same way.
				string[] parts = entry.Split('-', '.');
				int entryMajor, entryMinor, entryMin, entryMax;
				// An entry without exactly four integer pieces is skipped silently instead of
				// throwing: "1.22-2700" has three pieces, and "1.x-2700.2700" has a non-numeric
				// piece. The outputs then keep what the base or an earlier entry set.
				if (parts.Length != 4 || !int.TryParse(parts[0], out entryMajor) || !int.TryParse(parts[1], out entryMinor) ||
				    !int.TryParse(parts[2], out entryMin) || !int.TryParse(parts[3], out entryMax)) continue;
				// The threshold compares major first and looks at minor only on a tie, both as
				// integers. Against entry 1.22, the pair (2, 0) qualifies because 2 > 1, while (1,
				// 5) does not because 5 < 22. The minor number is not read as a decimal fraction.
				if (major < entryMajor || (major == entryMajor && minor < entryMinor)) continue;
				// Both bounds are replaced together, so an entry cannot change just one of them.
				min = entryMin;
				max = entryMax;
			}
		}
		/// <summary>
		/// The constructor is public, and find uses it for its fallback record. Values are stored
		/// as given without checks, so a kelvinMin above kelvinMax would pass through unchanged.
		/// </summary>
		public LifxProduct(int id, string name, bool color, int kelvinMin, int kelvinMax, LifxKind kind, string upgrades)
		{
			ID = id;
			Name = name;
			isColor = color;
			// The "this." prefix is needed because these parameters shadow the properties of the
			// same name. Without it, each parameter would be assigned to itself and the property
			// would stay 0.
			this.kelvinMin = kelvinMin;
			this.kelvinMax = kelvinMax;
			Kind = kind;
			// Turning null into an empty string here lets range call Split without its own null
			// check.
			Upgrades = upgrades ?? string.Empty;
		}

		/// <summary>
		/// Prints the base range, not a range adjusted for a major/minor pair. For example,
		/// find(70) gives: Product #70 "LIFX Switch" (White) Kelvin:0-0 relay.
		/// </summary>
		public override string ToString() => $"Product #{ID} \"{Name}\" ({(isColor ? "Lights" : "White")}) Kelvin:{kelvinMin}-{kelvinMax} {Kind}";

		/// <summary>
		/// Never returns null. An unknown ID gets a new colour bulb record named "Unknown Product
		/// #N" with range 1500–9000 and no upgrades. That record is not added to the catalogue, so
		/// each miss builds a fresh object and two lookups of the same unknown ID return different
		/// instances.
		/// </summary>
		public static LifxProduct find(int id) => LifxProducts.FirstOrDefault(prod => prod.ID == id) ?? 
		                                          new LifxProduct(id, $"Unknown Product #{id}", true, 1500, 9000, LifxKind.bulb, string.Empty);
	}
}
