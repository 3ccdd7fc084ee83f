/*
 * Defines integer codes as compile-time constants in one static holder: a run of values from 1 to
 * 4820, followed by a block of KindNN values that are whole multiples of 16777216 (2^24). Most
 * codes in the run are named TokenNNNN, with the suffix equal to the value, while some slots carry
 * word names instead; those word-named values rise in the same order as their names sorted without
 * regard to case. There are no methods, no run-time state and no call order to keep, and consuming
 * code gets each value copied in as a literal when it is compiled. Every token code is at most
 * 4820 and so fits in the low 13 bits, which keeps it clear of the bits from 24 upward that the
 * KindNN values use.
 */
namespace Dalronia.Xml {
	
	/// <summary>
	/// Holds only const int members, so the class has no instances, no static constructor work and
	/// nothing to set up at run time; being internal, its names are visible only inside their own
	/// assembly. Each constant is substituted as its literal wherever it is used, so a changed
	/// number takes effect only after the reading code is rebuilt. Declaration order has no effect
	/// on any value, which is why a few constants can sit away from their numeric neighbours
	/// without changing anything. Across the run, each number from 1 to 4820 is held by exactly one
	/// constant.
	/// </summary>
	internal static class TokenCodes {
		
		/// <summary>
		/// The run starts at 1, not 0, so the default value of an int (0) equals no constant in
		/// this class, and a zeroed field or unset variable never matches a token code by accident.
		/// From here the values climb by one per declaration. Each TokenNNNN name carries its own
		/// value as its four-digit suffix, e.g. Token0001 is 1 and Token0140 is 140.
		/// </summary>
		public const int Token0001 = 1;
		
		public const int a = 2;
		
		/// <summary>
		/// There is no Token0002, because the value 2 is held by the constant just above, so the
		/// TokenNNNN names begin 1, 3, 4. A lookup that builds a TokenNNNN name from a number would
		/// find no member for 2.
		/// </summary>
		public const int Token0003 = 3;
		
		public const int Token0004 = 4;
		
		public const int Token0005 = 5;
		
		public const int Token0006 = 6;
		
		public const int Token0007 = 7;
		
		public const int Token0008 = 8;
		
		public const int Token0009 = 9;
		
		public const int Token0010 = 10;
		
		public const int Token0011 = 11;
		
		public const int Token0012 = 12;
		
		public const int Token0013 = 13;
		
		public const int Token0014 = 14;
		
		public const int Token0015 = 15;
		
		public const int Token0016 = 16;
		
		public const int Token0017 = 17;
		
		public const int Token0018 = 18;
		
		public const int Token0019 = 19;
		
		public const int Token0020 = 20;
		
		public const int Token0021 = 21;
		
		public const int Token0022 = 22;
		
		public const int Token0023 = 23;
		
		public const int Token0024 = 24;
		
		public const int Token0025 = 25;
		
		public const int Token0026 = 26;
		
		public const int Token0027 = 27;
		
		public const int Token0028 = 28;
		
		public const int Token0029 = 29;
		
		public const int Token0030 = 30;
		
		public const int Token0031 = 31;
		
		public const int Token0032 = 32;
		
		public const int Token0033 = 33;
		
		public const int Token0034 = 34;
		
		public const int Token0035 = 35;
		
		public const int Token0036 = 36;
		
		public const int Token0037 = 37;
		
		public const int Token0038 = 38;
		
		public const int Token0039 = 39;
		
		public const int Token0040 = 40;
		
		public const int Token0041 = 41;
		
		public const int Token0042 = 42;
		
		public const int Token0043 = 43;
		
		public const int Token0044 = 44;
		
		public const int Token0045 = 45;
		
		public const int Token0046 = 46;
		
		public const int Token0047 = 47;
		
		public const int Token0048 = 48;
		
		public const int Token0049 = 49;
		
		public const int Token0050 = 50;
		
		public const int Token0051 = 51;
		
		public const int Token0052 = 52;
		
		public const int Token0053 = 53;
		
		public const int Token0054 = 54;
		
		public const int Token0055 = 55;
		
		public const int Token0056 = 56;
		
		public const int Token0057 = 57;
		
		public const int Token0058 = 58;
		
		public const int Token0059 = 59;
		
		public const int Token0060 = 60;
		
		public const int Token0061 = 61;
		
		public const int Token0062 = 62;
		
		public const int Token0063 = 63;
		
		public const int Token0064 = 64;
		
		public const int Token0065 = 65;
		
		public const int Token0066 = 66;
		
		public const int Token0067 = 67;
		
		public const int Token0068 = 68;
		
		public const int Token0069 = 69;
		
		public const int Token0070 = 70;
		
		public const int Token0071 = 71;
		
		public const int Token0072 = 72;
		
		public const int Token0073 = 73;
		
		public const int Token0074 = 74;
		
		public const int Token0075 = 75;
		
		public const int Token0076 = 76;
		
		public const int Token0077 = 77;
		
		public const int Token0078 = 78;
		
		public const int Token0079 = 79;
		
		public const int Token0080 = 80;
		
		public const int Token0081 = 81;
		
		public const int Token0082 = 82;
		
		public const int Token0083 = 83;
		
		public const int Token0084 = 84;
		
		public const int Token0085 = 85;
		
		public const int Token0086 = 86;
		
		public const int Token0087 = 87;
		
		public const int Token0088 = 88;
		
		public const int Token0089 = 89;
		
		public const int Token0090 = 90;
		
		public const int Token0091 = 91;
		
		public const int Token0092 = 92;
		
		public const int Token0093 = 93;
		
		public const int Token0094 = 94;
		
		public const int Token0095 = 95;
		
		public const int Token0096 = 96;
		
		public const int Token0097 = 97;
		
		public const int Token0098 = 98;
		
		public const int Token0099 = 99;
		
		public const int Token0100 = 100;
		
		public const int Token0101 = 101;
		
		public const int Token0102 = 102;
		
		public const int Token0103 = 103;
		
		public const int Token0104 = 104;
		
		public const int Token0105 = 105;
		
		public const int Token0106 = 106;
		
		public const int Token0107 = 107;
		
		public const int Token0108 = 108;
		
		public const int Token0109 = 109;
		
		public const int Token0110 = 110;
		
		public const int Token0111 = 111;
		
		public const int Token0112 = 112;
		
		public const int Token0113 = 113;
		
		public const int Token0114 = 114;
		
		public const int Token0115 = 115;
		
		public const int Token0116 = 116;
		
		public const int Token0117 = 117;
		
		public const int Token0118 = 118;
		
		public const int Token0119 = 119;
		
		public const int Token0120 = 120;
		
		public const int Token0121 = 121;
		
		public const int Token0122 = 122;
		
		public const int Token0123 = 123;
		
		public const int Token0124 = 124;
		
		public const int Token0125 = 125;
		
		public const int Token0126 = 126;
		
		public const int Token0127 = 127;
		
		public const int Token0128 = 128;
		
		public const int Token0129 = 129;
		
		public const int Token0130 = 130;
		
		public const int Token0131 = 131;
		
		public const int Token0132 = 132;
		
		public const int Token0133 = 133;
		
		public const int Token0134 = 134;
		
		public const int Token0135 = 135;
		
		public const int Token0136 = 136;
		
		public const int Token0137 = 137;
		
		public const int Token0138 = 138;
		
		public const int Token0139 = 139;
		
		public const int Token0140 = 140;

		/// <summary>
		/// Anchor holds 141 where a Token0141 would otherwise be, so there is no constant named
		/// Token0141 and a name-based search for 141 finds only this one. From here to the end of
		/// the run, each word-named value is larger than the one before it, following the
		/// case-insensitive alphabetical order of the names.
		/// </summary>
		public const int Anchor = 141;
		
		public const int Token0142 = 142;
		
		public const int Token0143 = 143;
		
		public const int Token0144 = 144;
		
		public const int Token0145 = 145;
		
		public const int Token0146 = 146;
		
		public const int Token0147 = 147;
		
		public const int Token0148 = 148;
		
		public const int Token0149 = 149;
		
		public const int Token0150 = 150;
		
		public const int Token0151 = 151;
		
		public const int Token0152 = 152;
		
		public const int Token0153 = 153;
		
		public const int Token0154 = 154;
		
		public const int Token0155 = 155;
		
		public const int Token0156 = 156;
		
		public const int Token0157 = 157;
		
		public const int Token0158 = 158;
		
		public const int Token0159 = 159;
		
		public const int Token0160 = 160;
		
		public const int Token0161 = 161;
		
		public const int Token0162 = 162;
		
		public const int Token0163 = 163;
		
		public const int Token0164 = 164;
		
		public const int Token0165 = 165;
		
		public const int Token0166 = 166;
		
		public const int Token0167 = 167;
		
		public const int Token0168 = 168;

		/// <summary>
		/// Append holds 169 in place of a Token0169. Its value lies above Anchor's 141 and below
		/// Application's 172, which matches their case-insensitive order: "anc" sorts before "app",
		/// and at the fourth letter e sorts before l.
		/// </summary>
		public const int Append = 169;
		
		public const int Token0170 = 170;
		
		public const int Token0171 = 171;

		/// <summary>
		/// Application takes 172, with Token0171 above it and Token0173 below. Like every
		/// word-named code, it fills one slot of the run rather than adding an extra value, so the
		/// count of constants from 1 to 4820 stays one per number.
		/// </summary>
		public const int Application = 172;
		
		public const int Token0173 = 173;
		
		public const int Token0174 = 174;
		
		public const int Token0175 = 175;
		
		public const int Token0176 = 176;
		
		public const int Token0177 = 177;
		
		public const int Token0178 = 178;
		
		public const int Token0179 = 179;
		
		public const int Token0180 = 180;
		
		public const int Token0181 = 181;
		
		public const int Token0182 = 182;
		
		public const int Token0183 = 183;
		
		public const int Token0184 = 184;
		
		public const int Token0185 = 185;
		
		public const int Token0186 = 186;
		
		public const int Token0187 = 187;
		
		public const int Token0188 = 188;
		
		public const int Token0189 = 189;
		
		public const int Token0190 = 190;
		
		public const int Token0191 = 191;
		
		public const int Token0192 = 192;
		
		public const int Token0193 = 193;
		
		public const int Token0194 = 194;
		
		public const int Token0195 = 195;
		
		public const int Token0196 = 196;
		
		public const int Token0197 = 197;
		
		public const int Token0198 = 198;
		
		public const int Token0199 = 199;
		
		public const int Token0200 = 200;
		
		public const int Token0201 = 201;
		
		public const int Token0202 = 202;
		
		public const int Token0203 = 203;
		
		public const int Token0204 = 204;
		
		public const int Token0205 = 205;
		
		public const int Token0206 = 206;
		
		public const int Token0207 = 207;
		
		public const int Token0208 = 208;
		
		public const int Token0209 = 209;
		
		public const int Token0210 = 210;
		
		public const int Token0211 = 211;
		
		public const int Token0212 = 212;
		
		public const int Token0213 = 213;
		
		public const int Token0214 = 214;
		
		public const int Token0215 = 215;
		
		public const int Token0216 = 216;
		
		public const int Token0217 = 217;
		
		public const int Token0218 = 218;
		
		public const int Token0219 = 219;
		
		public const int Token0220 = 220;
		
		public const int Token0221 = 221;
		
		public const int Token0222 = 222;
		
		public const int Token0223 = 223;
		
		public const int Token0224 = 224;
		
		public const int Token0225 = 225;
		
		public const int Token0226 = 226;
		
		public const int Token0227 = 227;
		
		public const int Token0228 = 228;
		
		public const int Token0229 = 229;
		
		public const int Token0230 = 230;
		
		public const int Token0231 = 231;
		
		public const int Token0232 = 232;
		
		public const int Token0233 = 233;
		
		public const int Token0234 = 234;
		
		public const int Token0235 = 235;
		
		public const int Token0236 = 236;
		
		public const int Token0237 = 237;
		
		public const int Token0238 = 238;
		
		public const int Token0239 = 239;
		
		public const int Token0240 = 240;
		
		public const int Token0241 = 241;
		
		public const int Token0242 = 242;
		
		public const int Token0243 = 243;
		
		public const int Token0244 = 244;
		
		public const int Token0245 = 245;
		
		public const int Token0246 = 246;
		
		public const int Token0247 = 247;
		
		public const int Token0248 = 248;
		
		public const int Token0249 = 249;
		
		public const int Token0250 = 250;
		
		public const int Token0251 = 251;
		
		public const int Token0252 = 252;
		
		public const int Token0253 = 253;
		
		public const int Token0254 = 254;
		
		public const int Token0255 = 255;
		
		public const int Token0256 = 256;
		
		public const int Token0257 = 257;
		
		public const int Token0258 = 258;
		
		public const int Token0259 = 259;
		
		public const int Token0260 = 260;
		
		public const int Token0261 = 261;
		
		public const int Token0262 = 262;
		
		public const int Token0263 = 263;
		
		public const int Token0264 = 264;
		
		public const int Token0265 = 265;
		
		public const int Token0266 = 266;
		
		public const int Token0267 = 267;
		
		public const int Token0268 = 268;
		
		public const int Token0269 = 269;
		
		public const int Token0270 = 270;
		
		public const int Token0271 = 271;
		
		public const int Token0272 = 272;
		
		public const int Token0273 = 273;
		
		public const int Token0274 = 274;
		
		public const int Token0275 = 275;
		
		public const int Token0276 = 276;
		
		public const int Token0277 = 277;
		
		public const int Token0278 = 278;
		
		public const int Token0279 = 279;
		
		public const int Token0280 = 280;
		
		public const int Token0281 = 281;
		
		public const int Token0282 = 282;
		
		public const int Token0283 = 283;
		
		public const int Token0284 = 284;
		
		public const int Token0285 = 285;
		
		public const int Token0286 = 286;
		
		public const int Token0287 = 287;
		
		public const int Token0288 = 288;
		
		public const int Token0289 = 289;
		
		public const int Token0290 = 290;
		
		public const int Token0291 = 291;
		
		public const int Token0292 = 292;
		
		public const int Token0293 = 293;
		
		public const int Token0294 = 294;
		
		public const int Token0295 = 295;
		
		public const int Token0296 = 296;
		
		public const int Token0297 = 297;
		
		public const int Token0298 = 298;
		
		public const int Token0299 = 299;
		
		public const int Token0300 = 300;
		
		public const int Token0301 = 301;
		
		public const int Token0302 = 302;
		
		public const int Token0303 = 303;
		
		public const int Token0304 = 304;
		
		public const int Token0305 = 305;
		
		public const int Token0306 = 306;
		
		public const int Token0307 = 307;
		
		public const int Token0308 = 308;
		
		public const int Token0309 = 309;
		
		public const int Token0310 = 310;
		
		public const int Token0311 = 311;
		
		public const int Token0312 = 312;
		
		public const int Token0313 = 313;
		
		public const int Token0314 = 314;
		
		public const int Token0315 = 315;
		
		public const int Token0316 = 316;
		
		public const int Token0317 = 317;
		
		public const int Token0318 = 318;
		
		public const int Token0319 = 319;
		
		public const int Token0320 = 320;
		
		public const int Token0321 = 321;
		
		public const int Token0322 = 322;
		
		public const int Token0323 = 323;
		
		public const int Token0324 = 324;
		
		public const int Token0325 = 325;
		
		public const int Token0326 = 326;
		
		public const int Token0327 = 327;
		
		public const int Token0328 = 328;
		
		public const int Token0329 = 329;
		
		public const int Token0330 = 330;
		
		public const int Token0331 = 331;
		
		public const int Token0332 = 332;
		
		public const int Token0333 = 333;
		
		public const int Token0334 = 334;
		
		public const int Token0335 = 335;
		
		public const int Token0336 = 336;
		
		public const int Token0337 = 337;
		
		public const int Token0338 = 338;
		
		public const int Token0339 = 339;
		
		public const int Token0340 = 340;
		
		public const int Token0341 = 341;
		
		public const int Token0342 = 342;
		
		public const int Token0343 = 343;
		
		public const int Token0344 = 344;
		
		public const int Token0345 = 345;
		
		public const int Token0346 = 346;
		
		public const int Token0347 = 347;
		
		public const int Token0348 = 348;
		
		public const int Token0349 = 349;
		
		public const int Token0350 = 350;
		
		public const int Token0351 = 351;
		
		public const int Token0352 = 352;
		
		public const int Token0353 = 353;
		
		public const int Token0354 = 354;
		
		public const int Token0355 = 355;
		
		public const int Token0356 = 356;
		
		public const int Token0357 = 357;
		
		public const int Token0358 = 358;
		
		public const int Token0359 = 359;
		
		public const int Token0360 = 360;
		
		public const int Token0361 = 361;
		
		public const int Token0362 = 362;
		
		public const int Token0363 = 363;
		
		public const int Token0364 = 364;
		
		public const int Token0365 = 365;
		
		public const int Token0366 = 366;
		
		public const int Token0367 = 367;
		
		public const int Token0368 = 368;
		
		public const int Token0369 = 369;
		
		public const int Token0370 = 370;
		
		public const int Token0371 = 371;
		
		public const int Token0372 = 372;
		
		public const int Token0373 = 373;
		
		public const int Token0374 = 374;
		
		public const int Token0375 = 375;
		
		public const int Token0376 = 376;
		
		public const int Token0377 = 377;
		
		public const int Token0378 = 378;
		
		public const int Token0379 = 379;
		
		public const int Token0380 = 380;
		
		public const int Token0381 = 381;
		
		public const int Token0382 = 382;
		
		public const int Token0383 = 383;
		
		public const int Token0384 = 384;
		
		public const int Token0385 = 385;
		
		public const int Token0386 = 386;
		
		public const int Token0387 = 387;
		
		public const int Token0388 = 388;
		
		public const int Token0389 = 389;
		
		public const int Token0390 = 390;
		
		public const int Token0391 = 391;
		
		public const int Token0392 = 392;
		
		public const int Token0393 = 393;
		
		public const int Token0394 = 394;
		
		public const int Token0395 = 395;
		
		public const int Token0396 = 396;
		
		public const int Token0397 = 397;
		
		public const int Token0398 = 398;
		
		public const int Token0399 = 399;
		
		public const int Token0400 = 400;
		
		public const int Token0401 = 401;
		
		public const int Token0402 = 402;
		
		public const int Token0403 = 403;
		
		public const int Token0404 = 404;
		
		public const int Token0405 = 405;
		
		public const int Token0406 = 406;
		
		public const int Token0407 = 407;
		
		public const int Token0408 = 408;
		
		public const int Token0409 = 409;
		
		public const int Token0410 = 410;
		
		public const int Token0411 = 411;
		
		public const int Token0412 = 412;
		
		public const int Token0413 = 413;
		
		public const int Token0414 = 414;
		
		public const int Token0415 = 415;
		
		public const int Token0416 = 416;
		
		public const int Token0417 = 417;
		
		public const int Token0418 = 418;
		
		public const int Token0419 = 419;
		
		public const int Token0420 = 420;
		
		public const int Token0421 = 421;
		
		public const int Token0422 = 422;
		
		public const int Token0423 = 423;
		
		public const int Token0424 = 424;
		
		public const int Token0425 = 425;
		
		public const int Token0426 = 426;
		
		public const int Token0427 = 427;
		
		public const int Token0428 = 428;
		
		public const int Token0429 = 429;
		
		public const int Token0430 = 430;
		
		public const int Token0431 = 431;
		
		public const int Token0432 = 432;
		
		public const int Token0433 = 433;
		
		public const int Token0434 = 434;
		
		public const int Token0435 = 435;
		
		public const int Token0436 = 436;
		
		public const int Token0437 = 437;
		
		public const int Token0438 = 438;
		
		public const int Token0439 = 439;
		
		public const int Token0440 = 440;
		
		public const int Token0441 = 441;
		
		public const int Token0442 = 442;
		
		public const int Token0443 = 443;
		
		public const int Token0444 = 444;
		
		public const int Token0445 = 445;
		
		public const int Token0446 = 446;
		
		public const int Token0447 = 447;
		
		public const int Token0448 = 448;
		
		public const int Token0449 = 449;
		
		public const int Token0450 = 450;
		
		public const int Token0451 = 451;
		
		public const int Token0452 = 452;
		
		public const int Token0453 = 453;
		
		public const int Token0454 = 454;
		
		public const int Token0455 = 455;
		
		public const int Token0456 = 456;
		
		public const int Token0457 = 457;
		
		public const int Token0458 = 458;
		
		public const int Token0459 = 459;
		
		public const int Token0460 = 460;
		
		public const int Token0461 = 461;
		
		public const int Token0462 = 462;
		
		public const int Token0463 = 463;
		
		public const int Token0464 = 464;
		
		public const int Token0465 = 465;
		
		public const int Token0466 = 466;
		
		public const int Token0467 = 467;
		
		public const int Token0468 = 468;
		
		public const int Token0469 = 469;
		
		public const int Token0470 = 470;
		
		public const int Token0471 = 471;
		
		public const int Token0472 = 472;
		
		public const int Token0473 = 473;
		
		public const int Token0474 = 474;
		
		public const int Token0475 = 475;
		
		public const int Token0476 = 476;
		
		public const int Token0477 = 477;
		
		public const int Token0478 = 478;
		
		public const int Token0479 = 479;
		
		public const int Token0480 = 480;
		
		public const int Token0481 = 481;
		
		public const int Token0482 = 482;
		
		public const int Token0483 = 483;
		
		public const int Token0484 = 484;
		
		public const int Token0485 = 485;
		
		public const int Token0486 = 486;
		
		public const int Token0487 = 487;
		
		public const int Token0488 = 488;
		
		public const int Token0489 = 489;
		
		public const int Token0490 = 490;
		
		public const int Token0491 = 491;
		
		public const int Token0492 = 492;
		
		public const int Token0493 = 493;
		
		public const int Token0494 = 494;
		
		public const int Token0495 = 495;
		
		public const int Token0496 = 496;
		
		public const int Token0497 = 497;
		
		public const int Token0498 = 498;
		
		public const int Token0499 = 499;
		
		public const int Token0500 = 500;
		
		public const int Token0501 = 501;
		
		public const int Token0502 = 502;
		
		public const int Token0503 = 503;
		
		public const int Token0504 = 504;
		
		public const int Token0505 = 505;
		
		public const int Token0506 = 506;
		
		public const int Token0507 = 507;
		
		public const int Token0508 = 508;
		
		public const int Token0509 = 509;
		
		public const int Token0510 = 510;
		
		public const int Token0511 = 511;
		
		public const int Token0512 = 512;
		
		public const int Token0513 = 513;
		
		public const int Token0514 = 514;
		
		public const int Token0515 = 515;
		
		public const int Token0516 = 516;
		
		public const int Token0517 = 517;
		
		public const int Token0518 = 518;
		
		public const int Token0519 = 519;
		
		public const int Token0520 = 520;
		
		public const int Token0521 = 521;
		
		public const int Token0522 = 522;
		
		public const int Token0523 = 523;
		
		public const int Token0524 = 524;
		
		public const int Token0525 = 525;
		
		public const int Token0526 = 526;
		
		public const int Token0527 = 527;
		
		public const int Token0528 = 528;
		
		public const int Token0529 = 529;
		
		public const int Token0530 = 530;
		
		public const int Token0531 = 531;
		
		public const int Token0532 = 532;
		
		public const int Token0533 = 533;
		
		public const int Token0534 = 534;
		
		public const int Token0535 = 535;
		
		public const int Token0536 = 536;
		
		public const int Token0537 = 537;
		
		public const int Token0538 = 538;
		
		public const int Token0539 = 539;
		
		public const int Token0540 = 540;
		
		public const int Token0541 = 541;
		
		public const int Token0542 = 542;
		
		public const int Token0543 = 543;
		
		public const int Token0544 = 544;
		
		public const int Token0545 = 545;
		
		public const int Token0546 = 546;
		
		public const int Token0547 = 547;
		
		public const int Token0548 = 548;
		
		public const int Token0549 = 549;
		
		public const int Token0550 = 550;
		
		public const int Token0551 = 551;
		
		public const int Token0552 = 552;
		
		public const int Token0553 = 553;
		
		public const int Token0554 = 554;
		
		public const int Token0555 = 555;
		
		public const int Token0556 = 556;
		
		public const int Token0557 = 557;
		
		public const int Token0558 = 558;
		
		public const int Token0559 = 559;
		
		public const int Token0560 = 560;
		
		public const int Token0561 = 561;
		
		public const int Token0562 = 562;
		
		public const int Token0563 = 563;
		
		public const int Token0564 = 564;
		
		public const int Token0565 = 565;
		
		public const int Token0566 = 566;
		
		public const int Token0567 = 567;
		
		public const int Token0568 = 568;
		
		public const int Token0569 = 569;
		
		public const int Token0570 = 570;
		
		public const int Token0571 = 571;
		
		public const int Token0572 = 572;
		
		public const int Token0573 = 573;
		
		public const int Token0574 = 574;
		
		public const int ca = 575;
		
		public const int Token0576 = 576;
		
		public const int Token0577 = 577;
		
		public const int Token0578 = 578;
		
		public const int Token0579 = 579;
		
		public const int Token0580 = 580;
		
		public const int Token0581 = 581;
		
		public const int Token0582 = 582;
		
		public const int Token0583 = 583;
		
		public const int Token0584 = 584;
		
		public const int Token0585 = 585;
		
		public const int Token0586 = 586;
		
		public const int Token0587 = 587;
		
		public const int Token0588 = 588;
		
		public const int Token0589 = 589;
		
		public const int Token0590 = 590;
		
		public const int Token0591 = 591;
		
		public const int Token0592 = 592;
		
		public const int Token0593 = 593;
		
		public const int Token0594 = 594;
		
		public const int Token0595 = 595;
		
		public const int Token0596 = 596;
		
		public const int Token0597 = 597;
		
		public const int Token0598 = 598;
		
		public const int Token0599 = 599;
		
		public const int Token0600 = 600;
		
		public const int Token0601 = 601;
		
		public const int Token0602 = 602;
		
		public const int Token0603 = 603;
		
		public const int Token0604 = 604;

		/// <summary>
		/// Cancel holds 605. It sorts after the two-letter name at 575 because that shorter name is
		/// a prefix of it, and a prefix sorts first when case is ignored; the values keep the same
		/// order, 575 then 605.
		/// </summary>
		public const int Cancel = 605;
		
		public const int Token0606 = 606;
		
		public const int Token0607 = 607;
		
		public const int Token0608 = 608;
		
		public const int Token0609 = 609;
		
		public const int Token0610 = 610;
		
		public const int Token0611 = 611;
		
		public const int Token0612 = 612;
		
		public const int Token0613 = 613;
		
		public const int Token0614 = 614;
		
		public const int Token0615 = 615;
		
		public const int Token0616 = 616;
		
		public const int Token0617 = 617;
		
		public const int Token0618 = 618;
		
		public const int Token0619 = 619;
		
		public const int Token0620 = 620;
		
		public const int Token0621 = 621;

		/// <summary>
		/// Category holds 622, above Cancel's 605 and below Checked's 690. Compared letter by
		/// letter without case, "canc" comes before "cate" and "ca" before "ch", and the numbers
		/// follow that order.
		/// </summary>
		public const int Category = 622;
		
		public const int Token0623 = 623;
		
		public const int Token0624 = 624;
		
		public const int Token0625 = 625;
		
		public const int Token0626 = 626;
		
		public const int Token0627 = 627;
		
		public const int Token0628 = 628;
		
		public const int Token0629 = 629;
		
		public const int Token0630 = 630;
		
		public const int Token0631 = 631;
		
		public const int Token0632 = 632;
		
		public const int Token0633 = 633;
		
		public const int Token0634 = 634;
		
		public const int Token0635 = 635;
		
		public const int Token0636 = 636;
		
		public const int Token0637 = 637;
		
		public const int Token0638 = 638;
		
		public const int Token0639 = 639;
		
		public const int Token0640 = 640;
		
		public const int Token0641 = 641;
		
		public const int Token0642 = 642;
		
		public const int Token0643 = 643;
		
		public const int Token0644 = 644;
		
		public const int Token0645 = 645;
		
		public const int Token0646 = 646;
		
		public const int Token0647 = 647;
		
		public const int Token0648 = 648;
		
		public const int Token0649 = 649;
		
		public const int Token0650 = 650;
		
		public const int Token0651 = 651;
		
		public const int Token0652 = 652;
		
		public const int Token0653 = 653;
		
		public const int Token0654 = 654;
		
		public const int Token0655 = 655;
		
		public const int Token0656 = 656;
		
		public const int Token0657 = 657;
		
		public const int Token0658 = 658;
		
		public const int Token0659 = 659;
		
		public const int Token0660 = 660;
		
		public const int Token0661 = 661;
		
		public const int Token0662 = 662;
		
		public const int Token0663 = 663;
		
		public const int Token0664 = 664;
		
		public const int Token0665 = 665;
		
		public const int Token0666 = 666;
		
		public const int Token0667 = 667;
		
		public const int Token0668 = 668;
		
		public const int Token0669 = 669;
		
		public const int Token0670 = 670;
		
		public const int Token0671 = 671;
		
		public const int Token0672 = 672;
		
		public const int Token0673 = 673;
		
		public const int Token0674 = 674;
		
		public const int Token0675 = 675;
		
		public const int Token0676 = 676;
		
		public const int Token0677 = 677;
		
		public const int Token0678 = 678;
		
		public const int Token0679 = 679;
		
		public const int Token0680 = 680;
		
		public const int Token0681 = 681;
		
		public const int Token0682 = 682;
		
		public const int Token0683 = 683;
		
		public const int Token0684 = 684;
		
		public const int Token0685 = 685;
		
		public const int Token0686 = 686;
		
		public const int Token0687 = 687;
		
		public const int Token0688 = 688;
		
		public const int Token0689 = 689;

		/// <summary>
		/// Checked takes 690 in place of a Token0690. In C# only the lowercase checked is a
		/// keyword, so the capitalized form is an ordinary identifier and needs no @ prefix.
		/// </summary>
		public const int Checked = 690;
		
		public const int Token0691 = 691;
		
		public const int Token0692 = 692;
		
		public const int Token0693 = 693;
		
		public const int Token0694 = 694;
		
		public const int Token0695 = 695;
		
		public const int Token0696 = 696;
		
		public const int Token0697 = 697;
		
		public const int Token0698 = 698;
		
		public const int Token0699 = 699;
		
		public const int Token0700 = 700;
		
		public const int Token0701 = 701;
		
		public const int Token0702 = 702;
		
		public const int Token0703 = 703;
		
		public const int Token0704 = 704;
		
		public const int Token0705 = 705;
		
		public const int Token0706 = 706;
		
		public const int Token0707 = 707;
		
		public const int Token0708 = 708;
		
		public const int Token0709 = 709;
		
		public const int Token0710 = 710;
		
		public const int Token0711 = 711;
		
		public const int Token0712 = 712;
		
		public const int Token0713 = 713;
		
		public const int Token0714 = 714;
		
		public const int Token0715 = 715;
		
		public const int Token0716 = 716;
		
		public const int Token0717 = 717;
		
		public const int Token0718 = 718;
		
		public const int Token0719 = 719;
		
		public const int Token0720 = 720;
		
		public const int Token0721 = 721;
		
		public const int Token0722 = 722;
		
		public const int Token0723 = 723;
		
		public const int Token0724 = 724;
		
		public const int Token0725 = 725;
		
		public const int Token0726 = 726;
		
		public const int Token0727 = 727;
		
		public const int Token0728 = 728;
		
		public const int Token0729 = 729;
		
		public const int Token0730 = 730;
		
		public const int Token0731 = 731;
		
		public const int Token0732 = 732;
		
		public const int Token0733 = 733;
		
		public const int Token0734 = 734;
		
		public const int Token0735 = 735;
		
		public const int Token0736 = 736;
		
		public const int Token0737 = 737;
		
		public const int Token0738 = 738;
		
		public const int Token0739 = 739;
		
		public const int Token0740 = 740;
		
		public const int Token0741 = 741;
		
		public const int Token0742 = 742;
		
		public const int Token0743 = 743;
		
		public const int Token0744 = 744;
		
		public const int Token0745 = 745;
		
		public const int Token0746 = 746;
		
		public const int Token0747 = 747;
		
		public const int Token0748 = 748;
		
		public const int Token0749 = 749;
		
		public const int Token0750 = 750;
		
		public const int Token0751 = 751;
		
		public const int Token0752 = 752;
		
		public const int Token0753 = 753;
		
		public const int Token0754 = 754;
		
		public const int Token0755 = 755;
		
		public const int Token0756 = 756;
		
		public const int Token0757 = 757;
		
		public const int Token0758 = 758;
		
		public const int Token0759 = 759;
		
		public const int Token0760 = 760;
		
		public const int Token0761 = 761;
		
		public const int Token0762 = 762;
		
		public const int Token0763 = 763;
		
		public const int Token0764 = 764;
		
		public const int Token0765 = 765;
		
		public const int Token0766 = 766;
		
		public const int Token0767 = 767;
		
		public const int Token0768 = 768;
		
		public const int Token0769 = 769;
		
		public const int Token0770 = 770;
		
		public const int Token0771 = 771;
		
		public const int Token0772 = 772;
		
		public const int Token0773 = 773;
		
		public const int Token0774 = 774;
		
		public const int Token0775 = 775;
		
		public const int Token0776 = 776;
		
		public const int Token0777 = 777;
		
		public const int Token0778 = 778;
		
		public const int Token0779 = 779;
		
		public const int Token0780 = 780;
		
		public const int Token0781 = 781;
		
		public const int Token0782 = 782;
		
		public const int Token0783 = 783;
		
		public const int Token0784 = 784;
		
		public const int Token0785 = 785;
		
		public const int Token0786 = 786;
		
		public const int Token0787 = 787;
		
		public const int Token0788 = 788;
		
		public const int Token0789 = 789;
		
		public const int Token0790 = 790;
		
		public const int Token0791 = 791;
		
		public const int Token0792 = 792;

		/// <summary>
		/// The lowercase name is a distinct member because C# names are case-sensitive:
		/// TokenCodes.color and a capitalized Color would be separate, and only the lowercase one
		/// exists. Its 793 lies below Column's 815 because "colo" sorts before "colu".
		/// </summary>
		public const int color = 793;
		
		public const int Token0794 = 794;
		
		public const int Token0795 = 795;
		
		public const int Token0796 = 796;
		
		public const int Token0797 = 797;
		
		public const int Token0798 = 798;
		
		public const int Token0799 = 799;
		
		public const int Token0800 = 800;
		
		public const int Token0801 = 801;
		
		public const int Token0802 = 802;
		
		public const int Token0803 = 803;
		
		public const int Token0804 = 804;
		
		public const int Token0805 = 805;
		
		public const int Token0806 = 806;
		
		public const int Token0807 = 807;
		
		public const int Token0808 = 808;
		
		public const int Token0809 = 809;
		
		public const int Token0810 = 810;
		
		public const int Token0811 = 811;
		
		public const int Token0812 = 812;
		
		public const int Token0813 = 813;
		
		public const int Token0814 = 814;

		/// <summary>
		/// Column holds 815 in place of a Token0815. It is followed in value order by Compiler at
		/// 856, matching the case-insensitive sort, where "colu" comes before "comp".
		/// </summary>
		public const int Column = 815;
		
		public const int Token0816 = 816;
		
		public const int Token0817 = 817;
		
		public const int Token0818 = 818;
		
		public const int Token0819 = 819;
		
		public const int Token0820 = 820;
		
		public const int Token0821 = 821;
		
		public const int Token0822 = 822;
		
		public const int Token0823 = 823;
		
		public const int Token0824 = 824;
		
		public const int Token0825 = 825;
		
		public const int Token0826 = 826;
		
		public const int Token0827 = 827;
		
		public const int Token0828 = 828;
		
		public const int Token0829 = 829;
		
		public const int Token0830 = 830;
		
		public const int Token0831 = 831;
		
		public const int Token0832 = 832;
		
		public const int Token0833 = 833;
		
		public const int Token0834 = 834;
		
		public const int Token0835 = 835;
		
		public const int Token0836 = 836;
		
		public const int Token0837 = 837;
		
		public const int Token0838 = 838;
		
		public const int Token0839 = 839;
		
		public const int Token0840 = 840;
		
		public const int Token0841 = 841;
		
		public const int Token0842 = 842;
		
		public const int Token0843 = 843;
		
		public const int Token0844 = 844;
		
		public const int Token0845 = 845;
		
		public const int Token0846 = 846;
		
		public const int Token0847 = 847;
		
		public const int Token0848 = 848;
		
		public const int Token0849 = 849;
		
		public const int Token0850 = 850;
		
		public const int Token0851 = 851;
		
		public const int Token0852 = 852;
		
		public const int Token0853 = 853;
		
		public const int Token0854 = 854;
		
		public const int Token0855 = 855;

		/// <summary>
		/// Compiler holds 856, below ContentType's 908 because "com" sorts before "con". Token0857
		/// to Token0907 fill the numbers between the two.
		/// </summary>
		public const int Compiler = 856;
		
		public const int Token0857 = 857;
		
		public const int Token0858 = 858;
		
		public const int Token0859 = 859;
		
		public const int Token0860 = 860;
		
		public const int Token0861 = 861;
		
		public const int Token0862 = 862;
		
		public const int Token0863 = 863;
		
		public const int Token0864 = 864;
		
		public const int Token0865 = 865;
		
		public const int Token0866 = 866;
		
		public const int Token0867 = 867;
		
		public const int Token0868 = 868;
		
		public const int Token0869 = 869;
		
		public const int Token0870 = 870;
		
		public const int Token0871 = 871;
		
		public const int Token0872 = 872;
		
		public const int Token0873 = 873;
		
		public const int Token0874 = 874;
		
		public const int Token0875 = 875;
		
		public const int Token0876 = 876;
		
		public const int Token0877 = 877;
		
		public const int Token0878 = 878;
		
		public const int Token0879 = 879;
		
		public const int Token0880 = 880;
		
		public const int Token0881 = 881;
		
		public const int Token0882 = 882;
		
		public const int Token0883 = 883;
		
		public const int Token0884 = 884;
		
		public const int Token0885 = 885;
		
		public const int Token0886 = 886;
		
		public const int Token0887 = 887;
		
		public const int Token0888 = 888;
		
		public const int Token0889 = 889;
		
		public const int Token0890 = 890;
		
		public const int Token0891 = 891;
		
		public const int Token0892 = 892;
		
		public const int Token0893 = 893;
		
		public const int Token0894 = 894;
		
		public const int Token0895 = 895;
		
		public const int Token0896 = 896;
		
		public const int Token0897 = 897;
		
		public const int Token0898 = 898;
		
		public const int Token0899 = 899;
		
		public const int Token0900 = 900;
		
		public const int Token0901 = 901;
		
		public const int Token0902 = 902;
		
		public const int Token0903 = 903;
		
		public const int Token0904 = 904;
		
		public const int Token0905 = 905;
		
		public const int Token0906 = 906;
		
		public const int Token0907 = 907;

		/// <summary>
		/// ContentType holds 908 and is the last name beginning "co" in the run; Created follows at
		/// 949 because "cr" sorts after "co".
		/// </summary>
		public const int ContentType = 908;
		
		public const int Token0909 = 909;
		
		public const int Token0910 = 910;
		
		public const int Token0911 = 911;
		
		public const int Token0912 = 912;
		
		public const int Token0913 = 913;
		
		public const int Token0914 = 914;
		
		public const int Token0915 = 915;
		
		public const int Token0916 = 916;
		
		public const int Token0917 = 917;
		
		public const int Token0918 = 918;
		
		public const int Token0919 = 919;
		
		public const int Token0920 = 920;
		
		public const int Token0921 = 921;
		
		public const int Token0922 = 922;
		
		public const int Token0923 = 923;
		
		public const int Token0924 = 924;
		
		public const int Token0925 = 925;
		
		public const int Token0926 = 926;
		
		public const int Token0927 = 927;
		
		public const int Token0928 = 928;
		
		public const int Token0929 = 929;
		
		public const int Token0930 = 930;
		
		public const int Token0931 = 931;
		
		public const int Token0932 = 932;
		
		public const int Token0933 = 933;
		
		public const int Token0934 = 934;
		
		public const int Token0935 = 935;
		
		public const int Token0936 = 936;
		
		public const int Token0937 = 937;
		
		public const int Token0938 = 938;
		
		public const int Token0939 = 939;
		
		public const int Token0940 = 940;
		
		public const int Token0941 = 941;
		
		public const int Token0942 = 942;
		
		public const int Token0943 = 943;
		
		public const int Token0944 = 944;
		
		public const int Token0945 = 945;
		
		public const int Token0946 = 946;
		
		public const int Token0947 = 947;
		
		public const int Token0948 = 948;

		/// <summary>
		/// Created holds 949 and is the last word-named code beginning with c. The gap up to Day at
		/// 1106 is filled by Token0950 through Token1105.
		/// </summary>
		public const int Created = 949;
		
		public const int Token0950 = 950;
		
		public const int Token0951 = 951;
		
		public const int Token0952 = 952;
		
		public const int Token0953 = 953;
		
		public const int Token0954 = 954;
		
		public const int Token0955 = 955;
		
		public const int Token0956 = 956;
		
		public const int Token0957 = 957;
		
		public const int Token0958 = 958;
		
		public const int Token0959 = 959;
		
		public const int Token0960 = 960;
		
		public const int Token0961 = 961;
		
		public const int Token0962 = 962;
		
		public const int Token0963 = 963;
		
		public const int Token0964 = 964;
		
		public const int Token0965 = 965;
		
		public const int Token0966 = 966;
		
		public const int Token0967 = 967;
		
		public const int Token0968 = 968;
		
		public const int Token0969 = 969;
		
		public const int Token0970 = 970;
		
		public const int Token0971 = 971;
		
		public const int Token0972 = 972;
		
		public const int Token0973 = 973;
		
		public const int Token0974 = 974;
		
		public const int Token0975 = 975;
		
		public const int Token0976 = 976;
		
		public const int Token0977 = 977;
		
		public const int Token0978 = 978;
		
		public const int Token0979 = 979;
		
		public const int Token0980 = 980;
		
		public const int Token0981 = 981;
		
		public const int Token0982 = 982;
		
		public const int Token0983 = 983;
		
		public const int Token0984 = 984;
		
		public const int Token0985 = 985;
		
		public const int Token0986 = 986;
		
		public const int Token0987 = 987;
		
		public const int Token0988 = 988;
		
		public const int Token0989 = 989;
		
		public const int Token0990 = 990;
		
		public const int Token0991 = 991;
		
		public const int Token0992 = 992;
		
		public const int Token0993 = 993;
		
		public const int Token0994 = 994;
		
		public const int Token0995 = 995;
		
		public const int Token0996 = 996;
		
		public const int Token0997 = 997;
		
		public const int Token0998 = 998;
		
		public const int Token0999 = 999;
		
		public const int Token1000 = 1000;
		
		public const int Token1001 = 1001;
		
		public const int Token1002 = 1002;
		
		public const int Token1003 = 1003;
		
		public const int Token1004 = 1004;
		
		public const int Token1005 = 1005;
		
		public const int Token1006 = 1006;
		
		public const int Token1007 = 1007;
		
		public const int Token1008 = 1008;
		
		public const int Token1009 = 1009;
		
		public const int Token1010 = 1010;
		
		public const int Token1011 = 1011;
		
		public const int Token1012 = 1012;
		
		public const int Token1013 = 1013;
		
		public const int Token1014 = 1014;
		
		public const int Token1015 = 1015;
		
		public const int Token1016 = 1016;
		
		public const int Token1017 = 1017;
		
		public const int Token1018 = 1018;
		
		public const int Token1019 = 1019;
		
		public const int Token1020 = 1020;
		
		public const int Token1021 = 1021;
		
		public const int Token1022 = 1022;
		
		public const int Token1023 = 1023;
		
		public const int Token1024 = 1024;
		
		public const int Token1025 = 1025;
		
		public const int Token1026 = 1026;
		
		public const int Token1027 = 1027;
		
		public const int Token1028 = 1028;
		
		public const int Token1029 = 1029;
		
		public const int Token1030 = 1030;
		
		public const int Token1031 = 1031;
		
		public const int Token1032 = 1032;
		
		public const int Token1033 = 1033;
		
		public const int Token1034 = 1034;
		
		public const int Token1035 = 1035;
		
		public const int Token1036 = 1036;
		
		public const int Token1037 = 1037;
		
		public const int Token1038 = 1038;
		
		public const int Token1039 = 1039;
		
		public const int Token1040 = 1040;
		
		public const int Token1041 = 1041;
		
		public const int Token1042 = 1042;
		
		public const int Token1043 = 1043;
		
		public const int Token1044 = 1044;
		
		public const int Token1045 = 1045;
		
		public const int Token1046 = 1046;
		
		public const int Token1047 = 1047;
		
		public const int Token1048 = 1048;
		
		public const int Token1049 = 1049;
		
		public const int Token1050 = 1050;
		
		public const int Token1051 = 1051;
		
		public const int Token1052 = 1052;
		
		public const int Token1053 = 1053;
		
		public const int Token1054 = 1054;
		
		public const int Token1055 = 1055;
		
		public const int Token1056 = 1056;
		
		public const int Token1057 = 1057;
		
		public const int Token1058 = 1058;
		
		public const int Token1059 = 1059;
		
		public const int Token1060 = 1060;
		
		public const int Token1061 = 1061;
		
		public const int Token1062 = 1062;
		
		public const int Token1063 = 1063;
		
		public const int Token1064 = 1064;
		
		public const int Token1065 = 1065;
		
		public const int Token1066 = 1066;
		
		public const int Token1067 = 1067;
		
		public const int Token1068 = 1068;
		
		public const int Token1069 = 1069;
		
		public const int Token1070 = 1070;
		
		public const int Token1071 = 1071;
		
		public const int Token1072 = 1072;
		
		public const int Token1073 = 1073;
		
		public const int Token1074 = 1074;
		
		public const int Token1075 = 1075;
		
		public const int Token1076 = 1076;
		
		public const int Token1077 = 1077;
		
		public const int Token1078 = 1078;
		
		public const int Token1079 = 1079;
		
		public const int Token1080 = 1080;
		
		public const int Token1081 = 1081;
		
		public const int Token1082 = 1082;
		
		public const int Token1083 = 1083;
		
		public const int Token1084 = 1084;
		
		public const int Token1085 = 1085;
		
		public const int Token1086 = 1086;
		
		public const int Token1087 = 1087;
		
		public const int Token1088 = 1088;
		
		public const int Token1089 = 1089;
		
		public const int Token1090 = 1090;
		
		public const int Token1091 = 1091;
		
		public const int Token1092 = 1092;
		
		public const int Token1093 = 1093;
		
		public const int Token1094 = 1094;
		
		public const int Token1095 = 1095;
		
		public const int Token1096 = 1096;
		
		public const int Token1097 = 1097;
		
		public const int Token1098 = 1098;
		
		public const int Token1099 = 1099;
		
		public const int Token1100 = 1100;
		
		public const int Token1101 = 1101;
		
		public const int Token1102 = 1102;
		
		public const int Token1103 = 1103;
		
		public const int Token1104 = 1104;
		
		public const int Token1105 = 1105;

		/// <summary>
		/// Day holds 1106 and is the first word-named code beginning with d. It sorts before
		/// Default because "da" precedes "de", and its value is the lower of the two.
		/// </summary>
		public const int Day = 1106;
		
		public const int Token1107 = 1107;
		
		public const int Token1108 = 1108;
		
		public const int Token1109 = 1109;
		
		public const int Token1110 = 1110;
		
		public const int Token1111 = 1111;
		
		public const int Token1112 = 1112;
		
		public const int Token1113 = 1113;
		
		public const int Token1114 = 1114;
		
		public const int Token1115 = 1115;
		
		public const int Token1116 = 1116;
		
		public const int Token1117 = 1117;
		
		public const int Token1118 = 1118;
		
		public const int Token1119 = 1119;
		
		public const int Token1120 = 1120;
		
		public const int Token1121 = 1121;
		
		public const int Token1122 = 1122;
		
		public const int Token1123 = 1123;
		
		public const int Token1124 = 1124;

		/// <summary>
		/// Default holds 1125. Only the lowercase default is a C# keyword, so this capitalized name
		/// is an ordinary identifier. It sorts before Description ("def" before "des"), matching
		/// 1125 below 1185.
		/// </summary>
		public const int Default = 1125;
		
		public const int Token1126 = 1126;
		
		public const int Token1127 = 1127;
		
		public const int Token1128 = 1128;
		
		public const int Token1129 = 1129;
		
		public const int Token1130 = 1130;
		
		public const int Token1131 = 1131;
		
		public const int Token1132 = 1132;
		
		public const int Token1133 = 1133;
		
		public const int Token1134 = 1134;
		
		public const int Token1135 = 1135;
		
		public const int Token1136 = 1136;
		
		public const int Token1137 = 1137;
		
		public const int Token1138 = 1138;
		
		public const int Token1139 = 1139;
		
		public const int Token1140 = 1140;
		
		public const int Token1141 = 1141;
		
		public const int Token1142 = 1142;
		
		public const int Token1143 = 1143;
		
		public const int Token1144 = 1144;
		
		public const int Token1145 = 1145;
		
		public const int Token1146 = 1146;
		
		public const int Token1147 = 1147;
		
		public const int Token1148 = 1148;
		
		public const int Token1149 = 1149;
		
		public const int Token1150 = 1150;
		
		public const int Token1151 = 1151;
		
		public const int Token1152 = 1152;
		
		public const int Token1153 = 1153;
		
		public const int Token1154 = 1154;
		
		public const int Token1155 = 1155;
		
		public const int Token1156 = 1156;
		
		public const int Token1157 = 1157;
		
		public const int Token1158 = 1158;
		
		public const int Token1159 = 1159;
		
		public const int Token1160 = 1160;
		
		public const int Token1161 = 1161;
		
		public const int Token1162 = 1162;
		
		public const int Token1163 = 1163;
		
		public const int Token1164 = 1164;
		
		public const int Token1165 = 1165;
		
		public const int Token1166 = 1166;
		
		public const int Token1167 = 1167;
		
		public const int Token1168 = 1168;
		
		public const int Token1169 = 1169;
		
		public const int Token1170 = 1170;
		
		public const int Token1171 = 1171;
		
		public const int Token1172 = 1172;
		
		public const int Token1173 = 1173;
		
		public const int Token1174 = 1174;
		
		public const int Token1175 = 1175;
		
		public const int Token1176 = 1176;
		
		public const int Token1177 = 1177;
		
		public const int Token1178 = 1178;
		
		public const int Token1179 = 1179;
		
		public const int Token1180 = 1180;
		
		public const int Token1181 = 1181;
		
		public const int Token1182 = 1182;
		
		public const int Token1183 = 1183;
		
		public const int Token1184 = 1184;

		/// <summary>
		/// Description holds 1185 in place of a Token1185. After it, Token1186 through Token1398
		/// continue the run up to Editor.
		/// </summary>
		public const int Description = 1185;
		
		public const int Token1186 = 1186;
		
		public const int Token1187 = 1187;
		
		public const int Token1188 = 1188;
		
		public const int Token1189 = 1189;
		
		public const int Token1190 = 1190;
		
		public const int Token1191 = 1191;
		
		public const int Token1192 = 1192;
		
		public const int Token1193 = 1193;
		
		public const int Token1194 = 1194;
		
		public const int Token1195 = 1195;
		
		public const int Token1196 = 1196;
		
		public const int Token1197 = 1197;
		
		public const int Token1198 = 1198;
		
		public const int Token1199 = 1199;
		
		public const int Token1200 = 1200;
		
		public const int Token1201 = 1201;
		
		public const int Token1202 = 1202;
		
		public const int Token1203 = 1203;
		
		public const int Token1204 = 1204;
		
		public const int Token1205 = 1205;
		
		public const int Token1206 = 1206;
		
		public const int Token1207 = 1207;
		
		public const int Token1208 = 1208;
		
		public const int Token1209 = 1209;
		
		public const int Token1210 = 1210;
		
		public const int Token1211 = 1211;
		
		public const int Token1212 = 1212;
		
		public const int Token1213 = 1213;
		
		public const int Token1214 = 1214;
		
		public const int Token1215 = 1215;
		
		public const int Token1216 = 1216;
		
		public const int Token1217 = 1217;
		
		public const int Token1218 = 1218;
		
		public const int Token1219 = 1219;
		
		public const int Token1220 = 1220;
		
		public const int Token1221 = 1221;
		
		public const int Token1222 = 1222;
		
		public const int Token1223 = 1223;
		
		public const int Token1224 = 1224;
		
		public const int Token1225 = 1225;
		
		public const int Token1226 = 1226;
		
		public const int Token1227 = 1227;
		
		public const int Token1228 = 1228;
		
		public const int Token1229 = 1229;
		
		public const int Token1230 = 1230;
		
		public const int Token1231 = 1231;
		
		public const int Token1232 = 1232;
		
		public const int Token1233 = 1233;
		
		public const int Token1234 = 1234;
		
		public const int Token1235 = 1235;
		
		public const int Token1236 = 1236;
		
		public const int Token1237 = 1237;
		
		public const int Token1238 = 1238;
		
		public const int Token1239 = 1239;
		
		public const int Token1240 = 1240;
		
		public const int Token1241 = 1241;
		
		public const int Token1242 = 1242;
		
		public const int Token1243 = 1243;
		
		public const int Token1244 = 1244;
		
		public const int Token1245 = 1245;
		
		public const int Token1246 = 1246;
		
		public const int Token1247 = 1247;
		
		public const int Token1248 = 1248;
		
		public const int Token1249 = 1249;
		
		public const int Token1250 = 1250;
		
		public const int Token1251 = 1251;
		
		public const int Token1252 = 1252;
		
		public const int Token1253 = 1253;
		
		public const int Token1254 = 1254;
		
		public const int Token1255 = 1255;
		
		public const int Token1256 = 1256;
		
		public const int Token1257 = 1257;
		
		public const int Token1258 = 1258;
		
		public const int Token1259 = 1259;
		
		public const int Token1260 = 1260;
		
		public const int Token1261 = 1261;
		
		public const int Token1262 = 1262;
		
		public const int Token1263 = 1263;
		
		public const int Token1264 = 1264;
		
		public const int Token1265 = 1265;
		
		public const int Token1266 = 1266;
		
		public const int Token1267 = 1267;
		
		public const int Token1268 = 1268;
		
		public const int Token1269 = 1269;
		
		public const int Token1270 = 1270;
		
		public const int Token1271 = 1271;
		
		public const int Token1272 = 1272;
		
		public const int Token1273 = 1273;
		
		public const int Token1274 = 1274;
		
		public const int Token1275 = 1275;
		
		public const int Token1276 = 1276;
		
		public const int Token1277 = 1277;
		
		public const int Token1278 = 1278;
		
		public const int Token1279 = 1279;
		
		public const int Token1280 = 1280;
		
		public const int Token1281 = 1281;
		
		public const int Token1282 = 1282;
		
		public const int Token1283 = 1283;
		
		public const int Token1284 = 1284;
		
		public const int Token1285 = 1285;
		
		public const int Token1286 = 1286;
		
		public const int Token1287 = 1287;
		
		public const int Token1288 = 1288;
		
		public const int Token1289 = 1289;
		
		public const int Token1290 = 1290;
		
		public const int Token1291 = 1291;
		
		public const int Token1292 = 1292;
		
		public const int Token1293 = 1293;
		
		public const int Token1294 = 1294;
		
		public const int Token1295 = 1295;
		
		public const int Token1296 = 1296;
		
		public const int Token1297 = 1297;
		
		public const int Token1298 = 1298;
		
		public const int Token1299 = 1299;
		
		public const int Token1300 = 1300;
		
		public const int Token1301 = 1301;
		
		public const int Token1302 = 1302;
		
		public const int Token1303 = 1303;
		
		public const int Token1304 = 1304;
		
		public const int Token1305 = 1305;
		
		public const int Token1306 = 1306;
		
		public const int Token1307 = 1307;
		
		public const int Token1308 = 1308;
		
		public const int Token1309 = 1309;
		
		public const int Token1310 = 1310;
		
		public const int Token1311 = 1311;
		
		public const int Token1312 = 1312;
		
		public const int Token1313 = 1313;
		
		public const int Token1314 = 1314;
		
		public const int Token1315 = 1315;
		
		public const int Token1316 = 1316;
		
		public const int Token1317 = 1317;
		
		public const int Token1318 = 1318;
		
		public const int Token1319 = 1319;
		
		public const int Token1320 = 1320;
		
		public const int Token1321 = 1321;
		
		public const int Token1322 = 1322;
		
		public const int Token1323 = 1323;
		
		public const int Token1324 = 1324;
		
		public const int Token1325 = 1325;
		
		public const int Token1326 = 1326;
		
		public const int Token1327 = 1327;
		
		public const int Token1328 = 1328;
		
		public const int Token1329 = 1329;
		
		public const int Token1330 = 1330;
		
		public const int Token1331 = 1331;
		
		public const int Token1332 = 1332;
		
		public const int Token1333 = 1333;
		
		public const int Token1334 = 1334;
		
		public const int Token1335 = 1335;
		
		public const int Token1336 = 1336;
		
		public const int Token1337 = 1337;
		
		public const int Token1338 = 1338;
		
		public const int Token1339 = 1339;
		
		public const int Token1340 = 1340;
		
		public const int Token1341 = 1341;
		
		public const int Token1342 = 1342;
		
		public const int Token1343 = 1343;
		
		public const int Token1344 = 1344;
		
		public const int Token1345 = 1345;
		
		public const int Token1346 = 1346;
		
		public const int Token1347 = 1347;
		
		public const int Token1348 = 1348;
		
		public const int Token1349 = 1349;
		
		public const int Token1350 = 1350;
		
		public const int Token1351 = 1351;
		
		public const int Token1352 = 1352;
		
		public const int Token1353 = 1353;
		
		public const int Token1354 = 1354;
		
		public const int Token1355 = 1355;
		
		public const int Token1356 = 1356;
		
		public const int Token1357 = 1357;
		
		public const int Token1358 = 1358;
		
		public const int Token1359 = 1359;
		
		public const int Token1360 = 1360;
		
		public const int Token1361 = 1361;
		
		public const int Token1362 = 1362;
		
		public const int Token1363 = 1363;
		
		public const int Token1364 = 1364;
		
		public const int Token1365 = 1365;
		
		public const int Token1366 = 1366;
		
		public const int Token1367 = 1367;
		
		public const int Token1368 = 1368;
		
		public const int Token1369 = 1369;
		
		public const int Token1370 = 1370;
		
		public const int Token1371 = 1371;
		
		public const int Token1372 = 1372;
		
		public const int Token1373 = 1373;
		
		public const int Token1374 = 1374;
		
		public const int Token1375 = 1375;
		
		public const int Token1376 = 1376;
		
		public const int Token1377 = 1377;
		
		public const int Token1378 = 1378;
		
		public const int Token1379 = 1379;
		
		public const int Token1380 = 1380;
		
		public const int Token1381 = 1381;
		
		public const int Token1382 = 1382;
		
		public const int Token1383 = 1383;
		
		public const int Token1384 = 1384;
		
		public const int Token1385 = 1385;
		
		public const int Token1386 = 1386;
		
		public const int Token1387 = 1387;
		
		public const int Token1388 = 1388;
		
		public const int Token1389 = 1389;
		
		public const int Token1390 = 1390;
		
		public const int Token1391 = 1391;
		
		public const int Token1392 = 1392;
		
		public const int Token1393 = 1393;
		
		public const int Token1394 = 1394;
		
		public const int Token1395 = 1395;
		
		public const int Token1396 = 1396;
		
		public const int Token1397 = 1397;
		
		public const int Token1398 = 1398;

		/// <summary>
		/// Editor holds 1399 and is the only word-named code beginning with e. The next word-named
		/// code is File at 1583.
		/// </summary>
		public const int Editor = 1399;
		
		public const int Token1400 = 1400;
		
		public const int Token1401 = 1401;
		
		public const int Token1402 = 1402;
		
		public const int Token1403 = 1403;
		
		public const int Token1404 = 1404;
		
		public const int Token1405 = 1405;
		
		public const int Token1406 = 1406;
		
		public const int Token1407 = 1407;
		
		public const int Token1408 = 1408;
		
		public const int Token1409 = 1409;
		
		public const int Token1410 = 1410;
		
		public const int Token1411 = 1411;
		
		public const int Token1412 = 1412;
		
		public const int Token1413 = 1413;
		
		public const int Token1414 = 1414;
		
		public const int Token1415 = 1415;
		
		public const int Token1416 = 1416;
		
		public const int Token1417 = 1417;
		
		public const int Token1418 = 1418;
		
		public const int Token1419 = 1419;
		
		public const int Token1420 = 1420;
		
		public const int Token1421 = 1421;
		
		public const int Token1422 = 1422;
		
		public const int Token1423 = 1423;
		
		public const int Token1424 = 1424;
		
		public const int Token1425 = 1425;
		
		public const int Token1426 = 1426;
		
		public const int Token1427 = 1427;
		
		public const int Token1428 = 1428;
		
		public const int Token1429 = 1429;
		
		public const int Token1430 = 1430;
		
		public const int Token1431 = 1431;
		
		public const int Token1432 = 1432;
		
		public const int Token1433 = 1433;
		
		public const int Token1434 = 1434;
		
		public const int Token1435 = 1435;
		
		public const int Token1436 = 1436;
		
		public const int Token1437 = 1437;
		
		public const int Token1438 = 1438;
		
		public const int Token1439 = 1439;
		
		public const int Token1440 = 1440;
		
		public const int Token1441 = 1441;
		
		public const int Token1442 = 1442;
		
		public const int Token1443 = 1443;
		
		public const int Token1444 = 1444;
		
		public const int Token1445 = 1445;
		
		public const int Token1446 = 1446;
		
		public const int Token1447 = 1447;
		
		public const int Token1448 = 1448;
		
		public const int Token1449 = 1449;
		
		public const int Token1450 = 1450;
		
		public const int Token1451 = 1451;
		
		public const int Token1452 = 1452;
		
		public const int Token1453 = 1453;
		
		public const int Token1454 = 1454;
		
		public const int Token1455 = 1455;
		
		public const int Token1456 = 1456;
		
		public const int Token1457 = 1457;
		
		public const int Token1458 = 1458;
		
		public const int Token1459 = 1459;
		
		public const int Token1460 = 1460;
		
		public const int Token1461 = 1461;
		
		public const int Token1462 = 1462;
		
		public const int Token1463 = 1463;
		
		public const int Token1464 = 1464;
		
		public const int Token1465 = 1465;
		
		public const int Token1466 = 1466;
		
		public const int Token1467 = 1467;
		
		public const int Token1468 = 1468;
		
		public const int Token1469 = 1469;
		
		public const int Token1470 = 1470;
		
		public const int Token1471 = 1471;
		
		public const int Token1472 = 1472;
		
		public const int Token1473 = 1473;
		
		public const int Token1474 = 1474;
		
		public const int Token1475 = 1475;
		
		public const int Token1476 = 1476;
		
		public const int Token1477 = 1477;
		
		public const int Token1478 = 1478;
		
		public const int Token1479 = 1479;
		
		public const int Token1480 = 1480;
		
		public const int Token1481 = 1481;
		
		public const int Token1482 = 1482;
		
		public const int Token1483 = 1483;
		
		public const int Token1484 = 1484;
		
		public const int Token1485 = 1485;
		
		public const int Token1486 = 1486;
		
		public const int Token1487 = 1487;
		
		public const int Token1488 = 1488;
		
		public const int Token1489 = 1489;
		
		public const int Token1490 = 1490;
		
		public const int Token1491 = 1491;
		
		public const int Token1492 = 1492;
		
		public const int Token1493 = 1493;
		
		public const int Token1494 = 1494;
		
		public const int Token1495 = 1495;
		
		public const int Token1496 = 1496;
		
		public const int Token1497 = 1497;
		
		public const int Token1498 = 1498;
		
		public const int Token1499 = 1499;
		
		public const int Token1500 = 1500;
		
		public const int Token1501 = 1501;
		
		public const int Token1502 = 1502;
		
		public const int Token1503 = 1503;
		
		public const int Token1504 = 1504;
		
		public const int Token1505 = 1505;
		
		public const int Token1506 = 1506;
		
		public const int Token1507 = 1507;
		
		public const int Token1508 = 1508;
		
		public const int Token1509 = 1509;
		
		public const int Token1510 = 1510;
		
		public const int Token1511 = 1511;
		
		public const int Token1512 = 1512;
		
		public const int Token1513 = 1513;
		
		public const int Token1514 = 1514;
		
		public const int Token1515 = 1515;
		
		public const int Token1516 = 1516;
		
		public const int Token1517 = 1517;
		
		public const int Token1518 = 1518;
		
		public const int Token1519 = 1519;
		
		public const int Token1520 = 1520;
		
		public const int Token1521 = 1521;
		
		public const int Token1522 = 1522;
		
		public const int Token1523 = 1523;
		
		public const int Token1524 = 1524;
		
		public const int Token1525 = 1525;
		
		public const int Token1526 = 1526;
		
		public const int Token1527 = 1527;
		
		public const int Token1528 = 1528;
		
		public const int Token1529 = 1529;
		
		public const int Token1530 = 1530;
		
		public const int Token1531 = 1531;
		
		public const int Token1532 = 1532;
		
		public const int Token1533 = 1533;
		
		public const int Token1534 = 1534;
		
		public const int Token1535 = 1535;
		
		public const int Token1536 = 1536;
		
		public const int Token1537 = 1537;
		
		public const int Token1538 = 1538;
		
		public const int Token1539 = 1539;
		
		public const int Token1540 = 1540;
		
		public const int Token1541 = 1541;
		
		public const int Token1542 = 1542;
		
		public const int Token1543 = 1543;
		
		public const int Token1544 = 1544;
		
		public const int Token1545 = 1545;
		
		public const int Token1546 = 1546;
		
		public const int Token1547 = 1547;
		
		public const int Token1548 = 1548;
		
		public const int Token1549 = 1549;
		
		public const int Token1550 = 1550;
		
		public const int Token1551 = 1551;
		
		public const int Token1552 = 1552;
		
		public const int Token1553 = 1553;
		
		public const int Token1554 = 1554;
		
		public const int Token1555 = 1555;
		
		public const int Token1556 = 1556;
		
		public const int Token1557 = 1557;
		
		public const int Token1558 = 1558;
		
		public const int Token1559 = 1559;
		
		public const int Token1560 = 1560;
		
		public const int Token1561 = 1561;
		
		public const int Token1562 = 1562;
		
		public const int Token1563 = 1563;
		
		public const int Token1564 = 1564;
		
		public const int Token1565 = 1565;
		
		public const int Token1566 = 1566;
		
		public const int Token1567 = 1567;
		
		public const int Token1568 = 1568;
		
		public const int Token1569 = 1569;
		
		public const int Token1570 = 1570;
		
		public const int Token1571 = 1571;
		
		public const int Token1572 = 1572;
		
		public const int Token1573 = 1573;
		
		public const int Token1574 = 1574;
		
		public const int Token1575 = 1575;
		
		public const int Token1576 = 1576;
		
		public const int Token1577 = 1577;
		
		public const int Token1578 = 1578;
		
		public const int Token1579 = 1579;
		
		public const int Token1580 = 1580;
		
		public const int Token1581 = 1581;
		
		public const int Token1582 = 1582;

		/// <summary>
		/// File holds 1583. Inside this class the simple name File refers to this constant rather
		/// than to System.IO.File; code outside reaches it as TokenCodes.File, so the two do not
		/// collide there.
		/// </summary>
		public const int File = 1583;
		
		public const int Token1584 = 1584;
		
		public const int Token1585 = 1585;
		
		public const int Token1586 = 1586;
		
		public const int Token1587 = 1587;
		
		public const int Token1588 = 1588;
		
		public const int Token1589 = 1589;
		
		public const int Token1590 = 1590;
		
		public const int Token1591 = 1591;
		
		public const int Token1592 = 1592;
		
		public const int Token1593 = 1593;
		
		public const int Token1594 = 1594;
		
		public const int Token1595 = 1595;
		
		public const int Token1596 = 1596;
		
		public const int Token1597 = 1597;
		
		public const int Token1598 = 1598;
		
		public const int Token1599 = 1599;
		
		public const int Token1600 = 1600;
		
		public const int Token1601 = 1601;
		
		public const int Token1602 = 1602;
		
		public const int Token1603 = 1603;
		
		public const int Token1604 = 1604;
		
		public const int Token1605 = 1605;
		
		public const int Token1606 = 1606;
		
		public const int Token1607 = 1607;
		
		public const int Token1608 = 1608;
		
		public const int Token1609 = 1609;
		
		public const int Token1610 = 1610;
		
		public const int Token1611 = 1611;
		
		public const int Token1612 = 1612;
		
		public const int Token1613 = 1613;
		
		public const int Token1614 = 1614;
		
		public const int Token1615 = 1615;
		
		public const int Token1616 = 1616;
		
		/// <summary>
		/// First holds 1617, between File's 1583 and Format's 1754. This matches the
		/// case-insensitive order "fil", "fir", "for".
		/// </summary>
		public const int First = 1617;
		
		public const int Token1618 = 1618;
		
		public const int Token1619 = 1619;
		
		public const int Token1620 = 1620;
		
		public const int Token1621 = 1621;
		
		public const int Token1622 = 1622;
		
		public const int Token1623 = 1623;
		
		public const int Token1624 = 1624;
		
		public const int Token1625 = 1625;
		
		public const int Token1626 = 1626;
		
		public const int Token1627 = 1627;
		
		public const int Token1628 = 1628;
		
		public const int Token1629 = 1629;
		
		public const int Token1630 = 1630;
		
		public const int Token1631 = 1631;
		
		public const int Token1632 = 1632;
		
		public const int Token1633 = 1633;
		
		public const int Token1634 = 1634;
		
		public const int Token1635 = 1635;
		
		public const int Token1636 = 1636;
		
		public const int Token1637 = 1637;
		
		public const int Token1638 = 1638;
		
		public const int Token1639 = 1639;
		
		public const int Token1640 = 1640;
		
		public const int Token1641 = 1641;
		
		public const int Token1642 = 1642;
		
		public const int Token1643 = 1643;
		
		public const int Token1644 = 1644;
		
		public const int Token1645 = 1645;
		
		public const int Token1646 = 1646;
		
		public const int Token1647 = 1647;
		
		public const int Token1648 = 1648;
		
		public const int Token1649 = 1649;
		
		public const int Token1650 = 1650;
		
		public const int Token1651 = 1651;
		
		public const int Token1652 = 1652;
		
		public const int Token1653 = 1653;
		
		public const int Token1654 = 1654;
		
		public const int Token1655 = 1655;
		
		public const int Token1656 = 1656;
		
		public const int Token1657 = 1657;
		
		public const int Token1658 = 1658;
		
		public const int Token1659 = 1659;
		
		public const int Token1660 = 1660;
		
		public const int Token1661 = 1661;
		
		public const int Token1662 = 1662;
		
		public const int Token1663 = 1663;
		
		public const int Token1664 = 1664;
		
		public const int Token1665 = 1665;
		
		public const int Token1666 = 1666;
		
		public const int Token1667 = 1667;
		
		public const int Token1668 = 1668;
		
		public const int Token1669 = 1669;
		
		public const int Token1670 = 1670;
		
		public const int Token1671 = 1671;
		
		public const int Token1672 = 1672;
		
		public const int Token1673 = 1673;
		
		public const int Token1674 = 1674;
		
		public const int Token1675 = 1675;
		
		public const int Token1676 = 1676;
		
		public const int Token1677 = 1677;
		
		public const int Token1678 = 1678;
		
		public const int Token1679 = 1679;
		
		public const int Token1680 = 1680;
		
		public const int Token1681 = 1681;
		
		public const int Token1682 = 1682;
		
		public const int Token1683 = 1683;
		
		public const int Token1684 = 1684;
		
		public const int Token1685 = 1685;
		
		public const int Token1686 = 1686;
		
		public const int Token1687 = 1687;
		
		public const int Token1688 = 1688;
		
		public const int Token1689 = 1689;
		
		public const int Token1690 = 1690;
		
		public const int Token1691 = 1691;
		
		public const int Token1692 = 1692;
		
		public const int Token1693 = 1693;
		
		public const int Token1694 = 1694;
		
		public const int Token1695 = 1695;
		
		public const int Token1696 = 1696;
		
		public const int Token1697 = 1697;
		
		public const int Token1698 = 1698;
		
		public const int Token1699 = 1699;
		
		public const int Token1700 = 1700;
		
		public const int Token1701 = 1701;
		
		public const int Token1702 = 1702;
		
		public const int Token1703 = 1703;
		
		public const int Token1704 = 1704;
		
		public const int Token1705 = 1705;
		
		public const int Token1706 = 1706;
		
		public const int Token1707 = 1707;
		
		public const int Token1708 = 1708;
		
		public const int Token1709 = 1709;
		
		public const int Token1710 = 1710;
		
		public const int Token1711 = 1711;
		
		public const int Token1712 = 1712;
		
		public const int Token1713 = 1713;
		
		public const int Token1714 = 1714;
		
		public const int Token1715 = 1715;
		
		public const int Token1716 = 1716;
		
		public const int Token1717 = 1717;
		
		public const int Token1718 = 1718;
		
		public const int Token1719 = 1719;
		
		public const int Token1720 = 1720;
		
		public const int Token1721 = 1721;
		
		public const int Token1722 = 1722;
		
		public const int Token1723 = 1723;
		
		public const int Token1724 = 1724;
		
		public const int Token1725 = 1725;
		
		public const int Token1726 = 1726;
		
		public const int Token1727 = 1727;
		
		public const int Token1728 = 1728;
		
		public const int Token1729 = 1729;
		
		public const int Token1730 = 1730;
		
		public const int Token1731 = 1731;
		
		public const int Token1732 = 1732;
		
		public const int Token1733 = 1733;
		
		public const int Token1734 = 1734;
		
		public const int Token1735 = 1735;
		
		public const int Token1736 = 1736;
		
		public const int Token1737 = 1737;
		
		public const int Token1738 = 1738;
		
		public const int Token1739 = 1739;
		
		public const int Token1740 = 1740;
		
		public const int Token1741 = 1741;
		
		public const int Token1742 = 1742;
		
		public const int Token1743 = 1743;
		
		public const int Token1744 = 1744;
		
		public const int Token1745 = 1745;
		
		public const int Token1746 = 1746;
		
		public const int Token1747 = 1747;
		
		public const int Token1748 = 1748;
		
		public const int Token1749 = 1749;
		
		public const int Token1750 = 1750;
		
		public const int Token1751 = 1751;
		
		public const int Token1752 = 1752;
		
		public const int Token1753 = 1753;

		/// <summary>
		/// Format holds 1754 and is the last word-named code beginning with f. Token1755 through
		/// Token1886 lead up to Guid.
		/// </summary>
		public const int Format = 1754;
		
		public const int Token1755 = 1755;
		
		public const int Token1756 = 1756;
		
		public const int Token1757 = 1757;
		
		public const int Token1758 = 1758;
		
		public const int Token1759 = 1759;
		
		public const int Token1760 = 1760;
		
		public const int Token1761 = 1761;
		
		public const int Token1762 = 1762;
		
		public const int Token1763 = 1763;
		
		public const int Token1764 = 1764;
		
		public const int Token1765 = 1765;
		
		public const int Token1766 = 1766;
		
		public const int Token1767 = 1767;
		
		public const int Token1768 = 1768;
		
		public const int Token1769 = 1769;
		
		public const int Token1770 = 1770;
		
		public const int Token1771 = 1771;
		
		public const int Token1772 = 1772;
		
		public const int Token1773 = 1773;
		
		public const int Token1774 = 1774;
		
		public const int Token1775 = 1775;
		
		public const int Token1776 = 1776;
		
		public const int Token1777 = 1777;
		
		public const int Token1778 = 1778;
		
		public const int Token1779 = 1779;
		
		public const int Token1780 = 1780;
		
		public const int Token1781 = 1781;
		
		public const int Token1782 = 1782;
		
		public const int Token1783 = 1783;
		
		public const int Token1784 = 1784;
		
		public const int Token1785 = 1785;
		
		public const int Token1786 = 1786;
		
		public const int Token1787 = 1787;
		
		public const int Token1788 = 1788;
		
		public const int Token1789 = 1789;
		
		public const int Token1790 = 1790;
		
		public const int Token1791 = 1791;
		
		public const int Token1792 = 1792;
		
		public const int Token1793 = 1793;
		
		public const int Token1794 = 1794;
		
		public const int Token1795 = 1795;
		
		public const int Token1796 = 1796;
		
		public const int Token1797 = 1797;
		
		public const int Token1798 = 1798;
		
		public const int Token1799 = 1799;
		
		public const int Token1800 = 1800;
		
		public const int Token1801 = 1801;
		
		public const int Token1802 = 1802;
		
		public const int Token1803 = 1803;
		
		public const int Token1804 = 1804;
		
		public const int Token1805 = 1805;
		
		public const int Token1806 = 1806;
		
		public const int Token1807 = 1807;
		
		public const int Token1808 = 1808;
		
		public const int Token1809 = 1809;
		
		public const int Token1810 = 1810;
		
		public const int Token1811 = 1811;
		
		public const int Token1812 = 1812;
		
		public const int Token1813 = 1813;
		
		public const int Token1814 = 1814;
		
		public const int Token1815 = 1815;
		
		public const int Token1816 = 1816;
		
		public const int Token1817 = 1817;
		
		public const int Token1818 = 1818;
		
		public const int Token1819 = 1819;
		
		public const int Token1820 = 1820;
		
		public const int Token1821 = 1821;
		
		public const int Token1822 = 1822;
		
		public const int Token1823 = 1823;
		
		public const int Token1824 = 1824;
		
		public const int Token1825 = 1825;
		
		public const int Token1826 = 1826;
		
		public const int Token1827 = 1827;
		
		public const int Token1828 = 1828;
		
		public const int Token1829 = 1829;
		
		public const int Token1830 = 1830;
		
		public const int Token1831 = 1831;
		
		public const int Token1832 = 1832;
		
		public const int Token1833 = 1833;
		
		public const int Token1834 = 1834;
		
		public const int Token1835 = 1835;
		
		public const int Token1836 = 1836;
		
		public const int Token1837 = 1837;
		
		public const int Token1838 = 1838;
		
		public const int Token1839 = 1839;
		
		public const int Token1840 = 1840;
		
		public const int Token1841 = 1841;
		
		public const int Token1842 = 1842;
		
		public const int Token1843 = 1843;
		
		public const int Token1844 = 1844;
		
		public const int Token1845 = 1845;
		
		public const int Token1846 = 1846;
		
		public const int Token1847 = 1847;
		
		public const int Token1848 = 1848;
		
		public const int Token1849 = 1849;
		
		public const int Token1850 = 1850;
		
		public const int Token1851 = 1851;
		
		public const int Token1852 = 1852;
		
		public const int Token1853 = 1853;
		
		public const int Token1854 = 1854;
		
		public const int Token1855 = 1855;
		
		public const int Token1856 = 1856;
		
		public const int Token1857 = 1857;
		
		public const int Token1858 = 1858;
		
		public const int Token1859 = 1859;
		
		public const int Token1860 = 1860;
		
		public const int Token1861 = 1861;
		
		public const int Token1862 = 1862;
		
		public const int Token1863 = 1863;
		
		public const int Token1864 = 1864;
		
		public const int Token1865 = 1865;
		
		public const int Token1866 = 1866;
		
		public const int Token1867 = 1867;
		
		public const int Token1868 = 1868;
		
		public const int Token1869 = 1869;
		
		public const int Token1870 = 1870;
		
		public const int Token1871 = 1871;
		
		public const int Token1872 = 1872;
		
		public const int Token1873 = 1873;
		
		public const int Token1874 = 1874;
		
		public const int Token1875 = 1875;
		
		public const int Token1876 = 1876;
		
		public const int Token1877 = 1877;
		
		public const int Token1878 = 1878;
		
		public const int Token1879 = 1879;
		
		public const int Token1880 = 1880;
		
		public const int Token1881 = 1881;
		
		public const int Token1882 = 1882;
		
		public const int Token1883 = 1883;
		
		public const int Token1884 = 1884;
		
		public const int Token1885 = 1885;
		
		public const int Token1886 = 1886;

		/// <summary>
		/// Guid holds 1887. Within this class's own body the simple name Guid finds this constant
		/// before the System.Guid type; elsewhere, the qualified TokenCodes.Guid keeps the two
		/// apart.
		/// </summary>
		public const int Guid = 1887;
		
		public const int Token1888 = 1888;
		
		public const int Token1889 = 1889;
		
		public const int Token1890 = 1890;
		
		public const int Token1891 = 1891;
		
		public const int Token1892 = 1892;
		
		public const int Token1893 = 1893;
		
		public const int Token1894 = 1894;
		
		public const int Token1895 = 1895;
		
		public const int Token1896 = 1896;
		
		public const int Token1897 = 1897;
		
		public const int Token1898 = 1898;
		
		public const int Token1899 = 1899;
		
		public const int Token1900 = 1900;
		
		public const int Token1901 = 1901;
		
		public const int Token1902 = 1902;
		
		public const int Token1903 = 1903;
		
		public const int Token1904 = 1904;
		
		public const int Token1905 = 1905;
		
		public const int Token1906 = 1906;
		
		public const int Token1907 = 1907;
		
		public const int Token1908 = 1908;
		
		public const int Token1909 = 1909;
		
		public const int Token1910 = 1910;
		
		public const int Token1911 = 1911;
		
		public const int Token1912 = 1912;
		
		public const int Token1913 = 1913;
		
		public const int Token1914 = 1914;
		
		public const int Token1915 = 1915;
		
		public const int Token1916 = 1916;
		
		public const int Token1917 = 1917;
		
		public const int Token1918 = 1918;
		
		public const int Token1919 = 1919;
		
		public const int Token1920 = 1920;
		
		public const int Token1921 = 1921;
		
		public const int Token1922 = 1922;
		
		public const int Token1923 = 1923;
		
		public const int Token1924 = 1924;
		
		public const int Token1925 = 1925;
		
		public const int Token1926 = 1926;
		
		public const int Token1927 = 1927;
		
		public const int Token1928 = 1928;
		
		public const int Token1929 = 1929;
		
		public const int Token1930 = 1930;
		
		public const int Token1931 = 1931;
		
		public const int Token1932 = 1932;
		
		public const int Token1933 = 1933;
		
		public const int Token1934 = 1934;
		
		public const int Token1935 = 1935;
		
		public const int Token1936 = 1936;
		
		public const int Token1937 = 1937;
		
		public const int Token1938 = 1938;
		
		public const int Token1939 = 1939;
		
		public const int Token1940 = 1940;
		
		public const int Token1941 = 1941;
		
		public const int Token1942 = 1942;
		
		public const int Token1943 = 1943;
		
		public const int Token1944 = 1944;
		
		public const int Token1945 = 1945;
		
		public const int Token1946 = 1946;
		
		public const int Token1947 = 1947;
		
		public const int Token1948 = 1948;
		
		public const int Token1949 = 1949;
		
		public const int Token1950 = 1950;
		
		public const int Token1951 = 1951;
		
		public const int Token1952 = 1952;
		
		public const int Token1953 = 1953;
		
		public const int Token1954 = 1954;
		
		public const int Token1955 = 1955;
		
		public const int Token1956 = 1956;
		
		public const int Token1957 = 1957;
		
		public const int Token1958 = 1958;
		
		public const int Token1959 = 1959;
		
		public const int Token1960 = 1960;
		
		public const int Token1961 = 1961;
		
		public const int Token1962 = 1962;
		
		public const int Token1963 = 1963;
		
		public const int Token1964 = 1964;
		
		public const int Token1965 = 1965;
		
		public const int Token1966 = 1966;
		
		public const int Token1967 = 1967;
		
		public const int Token1968 = 1968;
		
		public const int Token1969 = 1969;
		
		public const int Token1970 = 1970;
		
		public const int Token1971 = 1971;
		
		public const int Token1972 = 1972;
		
		public const int Token1973 = 1973;
		
		public const int Token1974 = 1974;
		
		public const int Token1975 = 1975;
		
		public const int Token1976 = 1976;
		
		public const int Token1977 = 1977;
		
		public const int Token1978 = 1978;
		
		public const int Token1979 = 1979;
		
		public const int Token1980 = 1980;
		
		public const int Token1981 = 1981;
		
		public const int Token1982 = 1982;
		
		public const int Token1983 = 1983;
		
		public const int Token1984 = 1984;
		
		public const int Token1985 = 1985;
		
		public const int Token1986 = 1986;
		
		public const int Token1987 = 1987;
		
		public const int Token1988 = 1988;
		
		public const int Token1989 = 1989;
		
		public const int Token1990 = 1990;
		
		public const int Token1991 = 1991;
		
		public const int Token1992 = 1992;
		
		public const int Token1993 = 1993;
		
		public const int Token1994 = 1994;
		
		public const int Token1995 = 1995;
		
		public const int Token1996 = 1996;
		
		public const int Token1997 = 1997;
		
		public const int Token1998 = 1998;
		
		public const int Token1999 = 1999;
		
		public const int Token2000 = 2000;
		
		public const int Token2001 = 2001;
		
		public const int Token2002 = 2002;
		
		public const int Token2003 = 2003;
		
		public const int Token2004 = 2004;
		
		public const int Token2005 = 2005;
		
		public const int Token2006 = 2006;
		
		public const int Token2007 = 2007;
		
		public const int Token2008 = 2008;
		
		public const int Token2009 = 2009;
		
		public const int Token2010 = 2010;
		
		public const int Token2011 = 2011;
		
		public const int Token2012 = 2012;
		
		public const int Token2013 = 2013;
		
		public const int Token2014 = 2014;
		
		public const int Token2015 = 2015;
		
		public const int Token2016 = 2016;
		
		public const int Token2017 = 2017;
		
		public const int Token2018 = 2018;
		
		public const int Token2019 = 2019;
		
		public const int Token2020 = 2020;
		
		public const int Token2021 = 2021;
		
		public const int Token2022 = 2022;
		
		public const int Token2023 = 2023;
		
		public const int Token2024 = 2024;
		
		public const int Token2025 = 2025;
		
		public const int Token2026 = 2026;
		
		public const int Token2027 = 2027;
		
		public const int Token2028 = 2028;
		
		public const int Token2029 = 2029;
		
		public const int Token2030 = 2030;
		
		public const int Token2031 = 2031;
		
		public const int Token2032 = 2032;
		
		public const int Token2033 = 2033;
		
		public const int Token2034 = 2034;
		
		public const int Token2035 = 2035;
		
		public const int Token2036 = 2036;
		
		public const int Token2037 = 2037;
		
		public const int Token2038 = 2038;
		
		public const int Token2039 = 2039;
		
		public const int Token2040 = 2040;
		
		public const int Token2041 = 2041;
		
		public const int Token2042 = 2042;
		
		public const int Token2043 = 2043;
		
		public const int Token2044 = 2044;
		
		public const int Token2045 = 2045;
		
		public const int Token2046 = 2046;
		
		public const int Token2047 = 2047;
		
		public const int Token2048 = 2048;
		
		public const int Token2049 = 2049;
		
		public const int Token2050 = 2050;

		/// <summary>
		/// ID holds 2051 in place of a Token2051. In case-insensitive order "gu" comes before "id",
		/// so Guid's 1887 is below this value, and Last at 2259 comes next.
		/// </summary>
		public const int ID = 2051;
		
		public const int Token2052 = 2052;
		
		public const int Token2053 = 2053;
		
		public const int Token2054 = 2054;
		
		public const int Token2055 = 2055;
		
		public const int Token2056 = 2056;
		
		public const int Token2057 = 2057;
		
		public const int Token2058 = 2058;
		
		public const int Token2059 = 2059;
		
		public const int Token2060 = 2060;
		
		public const int Token2061 = 2061;
		
		public const int Token2062 = 2062;
		
		public const int Token2063 = 2063;
		
		public const int Token2064 = 2064;
		
		public const int Token2065 = 2065;
		
		public const int Token2066 = 2066;
		
		public const int Token2067 = 2067;
		
		public const int Token2068 = 2068;
		
		public const int Token2069 = 2069;
		
		public const int Token2070 = 2070;
		
		public const int Token2071 = 2071;
		
		public const int Token2072 = 2072;
		
		public const int Token2073 = 2073;
		
		public const int Token2074 = 2074;
		
		public const int Token2075 = 2075;
		
		public const int Token2076 = 2076;
		
		public const int Token2077 = 2077;
		
		public const int Token2078 = 2078;
		
		public const int Token2079 = 2079;
		
		public const int Token2080 = 2080;
		
		public const int Token2081 = 2081;
		
		public const int Token2082 = 2082;
		
		public const int Token2083 = 2083;
		
		public const int Token2084 = 2084;
		
		public const int Token2085 = 2085;
		
		public const int Token2086 = 2086;
		
		public const int Token2087 = 2087;
		
		public const int Token2088 = 2088;
		
		public const int Token2089 = 2089;
		
		public const int Token2090 = 2090;
		
		public const int Token2091 = 2091;
		
		public const int Token2092 = 2092;
		
		public const int Token2093 = 2093;
		
		public const int Token2094 = 2094;
		
		public const int Token2095 = 2095;
		
		public const int Token2096 = 2096;
		
		public const int Token2097 = 2097;
		
		public const int Token2098 = 2098;
		
		public const int Token2099 = 2099;
		
		public const int Token2100 = 2100;
		
		public const int Token2101 = 2101;
		
		public const int Token2102 = 2102;
		
		public const int Token2103 = 2103;
		
		public const int Token2104 = 2104;
		
		public const int Token2105 = 2105;
		
		public const int Token2106 = 2106;
		
		public const int Token2107 = 2107;
		
		public const int Token2108 = 2108;
		
		public const int Token2109 = 2109;
		
		public const int Token2110 = 2110;
		
		public const int Token2111 = 2111;
		
		public const int Token2112 = 2112;
		
		public const int Token2113 = 2113;
		
		public const int Token2114 = 2114;
		
		public const int Token2115 = 2115;
		
		public const int Token2116 = 2116;
		
		public const int Token2117 = 2117;
		
		public const int Token2118 = 2118;
		
		public const int Token2119 = 2119;
		
		public const int Token2120 = 2120;
		
		public const int Token2121 = 2121;
		
		public const int Token2122 = 2122;
		
		public const int Token2123 = 2123;
		
		public const int Token2124 = 2124;
		
		public const int Token2125 = 2125;
		
		public const int Token2126 = 2126;
		
		public const int Token2127 = 2127;
		
		public const int Token2128 = 2128;
		
		public const int Token2129 = 2129;
		
		public const int Token2130 = 2130;
		
		public const int Token2131 = 2131;
		
		public const int Token2132 = 2132;
		
		public const int Token2133 = 2133;
		
		public const int Token2134 = 2134;
		
		public const int Token2135 = 2135;
		
		public const int Token2136 = 2136;
		
		public const int Token2137 = 2137;
		
		public const int Token2138 = 2138;
		
		public const int Token2139 = 2139;
		
		public const int Token2140 = 2140;
		
		public const int Token2141 = 2141;
		
		public const int Token2142 = 2142;
		
		public const int Token2143 = 2143;
		
		public const int Token2144 = 2144;
		
		public const int Token2145 = 2145;
		
		public const int Token2146 = 2146;
		
		public const int Token2147 = 2147;
		
		public const int Token2148 = 2148;
		
		public const int Token2149 = 2149;
		
		public const int Token2150 = 2150;
		
		public const int Token2151 = 2151;
		
		public const int Token2152 = 2152;
		
		public const int Token2153 = 2153;
		
		public const int Token2154 = 2154;
		
		public const int Token2155 = 2155;
		
		public const int Token2156 = 2156;
		
		public const int Token2157 = 2157;
		
		public const int Token2158 = 2158;
		
		public const int Token2159 = 2159;
		
		public const int Token2160 = 2160;
		
		public const int Token2161 = 2161;
		
		public const int Token2162 = 2162;
		
		public const int Token2163 = 2163;
		
		public const int Token2164 = 2164;
		
		public const int Token2165 = 2165;
		
		public const int Token2166 = 2166;
		
		public const int Token2167 = 2167;
		
		public const int Token2168 = 2168;
		
		public const int Token2169 = 2169;
		
		public const int Token2170 = 2170;
		
		public const int Token2171 = 2171;
		
		public const int Token2172 = 2172;
		
		public const int Token2173 = 2173;
		
		public const int Token2174 = 2174;
		
		public const int Token2175 = 2175;
		
		public const int Token2176 = 2176;
		
		public const int Token2177 = 2177;
		
		public const int Token2178 = 2178;
		
		public const int Token2179 = 2179;
		
		public const int Token2180 = 2180;
		
		public const int Token2181 = 2181;
		
		public const int Token2182 = 2182;
		
		public const int Token2183 = 2183;
		
		public const int Token2184 = 2184;
		
		public const int Token2185 = 2185;
		
		public const int Token2186 = 2186;
		
		public const int Token2187 = 2187;
		
		public const int Token2188 = 2188;
		
		public const int Token2189 = 2189;
		
		public const int Token2190 = 2190;
		
		public const int Token2191 = 2191;
		
		public const int Token2192 = 2192;
		
		public const int Token2193 = 2193;
		
		public const int Token2194 = 2194;
		
		public const int Token2195 = 2195;
		
		public const int Token2196 = 2196;
		
		public const int Token2197 = 2197;
		
		public const int Token2198 = 2198;
		
		public const int Token2199 = 2199;
		
		public const int Token2200 = 2200;
		
		public const int Token2201 = 2201;
		
		public const int Token2202 = 2202;
		
		public const int Token2203 = 2203;
		
		public const int Token2204 = 2204;
		
		public const int Token2205 = 2205;
		
		public const int Token2206 = 2206;
		
		public const int Token2207 = 2207;
		
		public const int Token2208 = 2208;
		
		public const int Token2209 = 2209;
		
		public const int Token2210 = 2210;
		
		public const int Token2211 = 2211;
		
		public const int Token2212 = 2212;
		
		public const int Token2213 = 2213;
		
		public const int Token2214 = 2214;
		
		public const int Token2215 = 2215;
		
		public const int Token2216 = 2216;
		
		public const int Token2217 = 2217;
		
		public const int Token2218 = 2218;
		
		public const int Token2219 = 2219;
		
		public const int Token2220 = 2220;
		
		public const int Token2221 = 2221;
		
		public const int Token2222 = 2222;
		
		public const int Token2223 = 2223;
		
		public const int Token2224 = 2224;
		
		public const int Token2225 = 2225;
		
		public const int Token2226 = 2226;
		
		public const int Token2227 = 2227;
		
		public const int Token2228 = 2228;
		
		public const int Token2229 = 2229;
		
		public const int Token2230 = 2230;
		
		public const int Token2231 = 2231;
		
		public const int Token2232 = 2232;
		
		public const int Token2233 = 2233;
		
		public const int Token2234 = 2234;
		
		public const int Token2235 = 2235;
		
		public const int Token2236 = 2236;
		
		public const int Token2237 = 2237;
		
		public const int Token2238 = 2238;
		
		public const int Token2239 = 2239;
		
		public const int Token2240 = 2240;
		
		public const int Token2241 = 2241;
		
		public const int Token2242 = 2242;
		
		public const int Token2243 = 2243;
		
		public const int Token2244 = 2244;
		
		public const int Token2245 = 2245;
		
		public const int Token2246 = 2246;
		
		public const int Token2247 = 2247;
		
		public const int Token2248 = 2248;
		
		public const int Token2249 = 2249;
		
		public const int Token2250 = 2250;
		
		public const int Token2251 = 2251;
		
		public const int Token2252 = 2252;
		
		public const int Token2253 = 2253;
		
		public const int Token2254 = 2254;
		
		public const int Token2255 = 2255;
		
		public const int Token2256 = 2256;
		
		public const int Token2257 = 2257;
		
		public const int Token2258 = 2258;

		/// <summary>
		/// Last holds 2259. It sorts before Locked ("la" before "lo"), and the values follow: 2259,
		/// then 2435.
		/// </summary>
		public const int Last = 2259;
		
		public const int Token2260 = 2260;
		
		public const int Token2261 = 2261;
		
		public const int Token2262 = 2262;
		
		public const int Token2263 = 2263;
		
		public const int Token2264 = 2264;
		
		public const int Token2265 = 2265;
		
		public const int Token2266 = 2266;
		
		public const int Token2267 = 2267;
		
		public const int Token2268 = 2268;
		
		public const int Token2269 = 2269;
		
		public const int Token2270 = 2270;
		
		public const int Token2271 = 2271;
		
		public const int Token2272 = 2272;
		
		public const int Token2273 = 2273;
		
		public const int Token2274 = 2274;
		
		public const int Token2275 = 2275;
		
		public const int Token2276 = 2276;
		
		public const int Token2277 = 2277;
		
		public const int Token2278 = 2278;
		
		public const int Token2279 = 2279;
		
		public const int Token2280 = 2280;
		
		public const int Token2281 = 2281;
		
		public const int Token2282 = 2282;
		
		public const int Token2283 = 2283;
		
		public const int Token2284 = 2284;
		
		public const int Token2285 = 2285;
		
		public const int Token2286 = 2286;
		
		public const int Token2287 = 2287;
		
		public const int Token2288 = 2288;
		
		public const int Token2289 = 2289;
		
		public const int Token2290 = 2290;
		
		public const int Token2291 = 2291;
		
		public const int Token2292 = 2292;
		
		public const int Token2293 = 2293;
		
		public const int Token2294 = 2294;
		
		public const int Token2295 = 2295;
		
		public const int Token2296 = 2296;
		
		public const int Token2297 = 2297;
		
		public const int Token2298 = 2298;
		
		public const int Token2299 = 2299;
		
		public const int Token2300 = 2300;
		
		public const int Token2301 = 2301;
		
		public const int Token2302 = 2302;
		
		public const int Token2303 = 2303;
		
		public const int Token2304 = 2304;
		
		public const int Token2305 = 2305;
		
		public const int Token2306 = 2306;
		
		public const int Token2307 = 2307;
		
		public const int Token2308 = 2308;
		
		public const int Token2309 = 2309;
		
		public const int Token2310 = 2310;
		
		public const int Token2311 = 2311;
		
		public const int Token2312 = 2312;
		
		public const int Token2313 = 2313;
		
		public const int Token2314 = 2314;
		
		public const int Token2315 = 2315;
		
		public const int Token2316 = 2316;
		
		public const int Token2317 = 2317;
		
		public const int Token2318 = 2318;
		
		public const int Token2319 = 2319;
		
		public const int Token2320 = 2320;
		
		public const int Token2321 = 2321;
		
		public const int Token2322 = 2322;
		
		public const int Token2323 = 2323;
		
		public const int Token2324 = 2324;
		
		public const int Token2325 = 2325;
		
		public const int Token2326 = 2326;
		
		public const int Token2327 = 2327;
		
		public const int Token2328 = 2328;
		
		public const int Token2329 = 2329;
		
		public const int Token2330 = 2330;
		
		public const int Token2331 = 2331;
		
		public const int Token2332 = 2332;
		
		public const int Token2333 = 2333;
		
		/// <summary>
		/// Token4819 is declared here, between Token2333 and Token2334, far from its numeric place.
		/// The compiler ignores declaration order, so 2333 and 2334 are still consecutive numbers,
		/// while 4819 belongs at the top of the run. Anyone looking for the highest code has to
		/// search the whole class, not just its end.
		/// </summary>
		public const int Token4819 = 4819;
		
		public const int Token2334 = 2334;
		
		public const int Token2335 = 2335;
		
		public const int Token2336 = 2336;
		
		public const int Token2337 = 2337;
		
		public const int Token2338 = 2338;
		
		public const int Token2339 = 2339;
		
		public const int Token2340 = 2340;
		
		public const int Token2341 = 2341;
		
		public const int Token2342 = 2342;
		
		public const int Token2343 = 2343;
		
		public const int Token2344 = 2344;
		
		public const int Token2345 = 2345;
		
		public const int Token2346 = 2346;
		
		public const int Token2347 = 2347;
		
		public const int Token2348 = 2348;
		
		public const int Token2349 = 2349;
		
		public const int Token2350 = 2350;
		
		public const int Token2351 = 2351;
		
		public const int Token2352 = 2352;
		
		public const int Token2353 = 2353;
		
		public const int Token2354 = 2354;
		
		public const int Token2355 = 2355;
		
		public const int Token2356 = 2356;
		
		public const int Token2357 = 2357;
		
		public const int Token2358 = 2358;
		
		public const int Token2359 = 2359;
		
		public const int Token2360 = 2360;
		
		public const int Token2361 = 2361;
		
		public const int Token2362 = 2362;
		
		public const int Token2363 = 2363;
		
		public const int Token2364 = 2364;
		
		public const int Token2365 = 2365;
		
		public const int Token2366 = 2366;
		
		public const int Token2367 = 2367;
		
		public const int Token2368 = 2368;
		
		public const int Token2369 = 2369;
		
		public const int Token2370 = 2370;
		
		public const int Token2371 = 2371;
		
		public const int Token2372 = 2372;
		
		public const int Token2373 = 2373;
		
		public const int Token2374 = 2374;
		
		public const int Token2375 = 2375;
		
		public const int Token2376 = 2376;
		
		public const int Token2377 = 2377;
		
		public const int Token2378 = 2378;
		
		public const int Token2379 = 2379;
		
		public const int Token2380 = 2380;
		
		public const int Token2381 = 2381;
		
		public const int Token2382 = 2382;
		
		public const int Token2383 = 2383;
		
		public const int Token2384 = 2384;
		
		public const int Token2385 = 2385;
		
		public const int Token2386 = 2386;
		
		public const int Token2387 = 2387;
		
		public const int Token2388 = 2388;
		
		public const int Token2389 = 2389;
		
		public const int Token2390 = 2390;
		
		public const int Token2391 = 2391;
		
		public const int Token2392 = 2392;
		
		public const int Token2393 = 2393;
		
		public const int Token2394 = 2394;
		
		public const int Token2395 = 2395;
		
		public const int Token2396 = 2396;
		
		public const int Token2397 = 2397;
		
		public const int Token2398 = 2398;
		
		public const int Token2399 = 2399;
		
		public const int Token2400 = 2400;
		
		public const int Token2401 = 2401;
		
		public const int Token2402 = 2402;
		
		public const int Token2403 = 2403;
		
		public const int Token2404 = 2404;
		
		public const int Token2405 = 2405;
		
		public const int Token2406 = 2406;
		
		public const int Token2407 = 2407;
		
		public const int Token2408 = 2408;
		
		public const int Token2409 = 2409;
		
		public const int Token2410 = 2410;
		
		public const int Token2411 = 2411;
		
		public const int Token2412 = 2412;
		
		public const int Token2413 = 2413;
		
		public const int Token2414 = 2414;
		
		public const int Token2415 = 2415;
		
		public const int Token2416 = 2416;
		
		public const int Token2417 = 2417;
		
		public const int Token2418 = 2418;
		
		public const int Token2419 = 2419;
		
		public const int Token2420 = 2420;
		
		public const int Token2421 = 2421;
		
		public const int Token2422 = 2422;
		
		public const int Token2423 = 2423;
		
		public const int Token2424 = 2424;
		
		public const int Token2425 = 2425;
		
		public const int Token2426 = 2426;
		
		public const int Token2427 = 2427;
		
		public const int Token2428 = 2428;
		
		public const int Token2429 = 2429;
		
		public const int Token2430 = 2430;
		
		public const int Token2431 = 2431;
		
		public const int Token2432 = 2432;
		
		public const int Token2433 = 2433;
		
		public const int Token2434 = 2434;

		/// <summary>
		/// Locked holds 2435 in place of a Token2435. Token2436 through Token2563 follow before the
		/// lowercase and capitalized pair at 2564 and 2565.
		/// </summary>
		public const int Locked = 2435;
		
		public const int Token2436 = 2436;
		
		public const int Token2437 = 2437;
		
		public const int Token2438 = 2438;
		
		public const int Token2439 = 2439;
		
		public const int Token2440 = 2440;
		
		public const int Token2441 = 2441;
		
		public const int Token2442 = 2442;
		
		public const int Token2443 = 2443;
		
		public const int Token2444 = 2444;
		
		public const int Token2445 = 2445;
		
		public const int Token2446 = 2446;
		
		public const int Token2447 = 2447;
		
		public const int Token2448 = 2448;
		
		public const int Token2449 = 2449;
		
		public const int Token2450 = 2450;
		
		public const int Token2451 = 2451;
		
		public const int Token2452 = 2452;
		
		public const int Token2453 = 2453;
		
		public const int Token2454 = 2454;
		
		public const int Token2455 = 2455;
		
		public const int Token2456 = 2456;
		
		public const int Token2457 = 2457;
		
		public const int Token2458 = 2458;
		
		public const int Token2459 = 2459;
		
		public const int Token2460 = 2460;
		
		public const int Token2461 = 2461;
		
		public const int Token2462 = 2462;
		
		public const int Token2463 = 2463;
		
		public const int Token2464 = 2464;
		
		public const int Token2465 = 2465;
		
		public const int Token2466 = 2466;
		
		public const int Token2467 = 2467;
		
		public const int Token2468 = 2468;
		
		public const int Token2469 = 2469;
		
		public const int Token2470 = 2470;
		
		public const int Token2471 = 2471;
		
		public const int Token2472 = 2472;
		
		public const int Token2473 = 2473;
		
		public const int Token2474 = 2474;
		
		public const int Token2475 = 2475;
		
		public const int Token2476 = 2476;
		
		public const int Token2477 = 2477;
		
		public const int Token2478 = 2478;
		
		public const int Token2479 = 2479;
		
		public const int Token2480 = 2480;
		
		public const int Token2481 = 2481;
		
		public const int Token2482 = 2482;
		
		public const int Token2483 = 2483;
		
		public const int Token2484 = 2484;
		
		public const int Token2485 = 2485;
		
		public const int Token2486 = 2486;
		
		public const int Token2487 = 2487;
		
		public const int Token2488 = 2488;
		
		public const int Token2489 = 2489;
		
		public const int Token2490 = 2490;
		
		public const int Token2491 = 2491;
		
		public const int Token2492 = 2492;
		
		public const int Token2493 = 2493;
		
		public const int Token2494 = 2494;
		
		public const int Token2495 = 2495;
		
		public const int Token2496 = 2496;
		
		public const int Token2497 = 2497;
		
		public const int Token2498 = 2498;
		
		public const int Token2499 = 2499;
		
		public const int Token2500 = 2500;
		
		public const int Token2501 = 2501;
		
		public const int Token2502 = 2502;
		
		public const int Token2503 = 2503;
		
		public const int Token2504 = 2504;
		
		public const int Token2505 = 2505;
		
		public const int Token2506 = 2506;
		
		public const int Token2507 = 2507;
		
		public const int Token2508 = 2508;
		
		public const int Token2509 = 2509;
		
		public const int Token2510 = 2510;
		
		public const int Token2511 = 2511;
		
		public const int Token2512 = 2512;
		
		public const int Token2513 = 2513;
		
		public const int Token2514 = 2514;
		
		public const int Token2515 = 2515;
		
		public const int Token2516 = 2516;
		
		public const int Token2517 = 2517;
		
		public const int Token2518 = 2518;
		
		public const int Token2519 = 2519;
		
		public const int Token2520 = 2520;
		
		public const int Token2521 = 2521;
		
		public const int Token2522 = 2522;
		
		public const int Token2523 = 2523;
		
		public const int Token2524 = 2524;
		
		public const int Token2525 = 2525;
		
		public const int Token2526 = 2526;
		
		public const int Token2527 = 2527;
		
		public const int Token2528 = 2528;
		
		public const int Token2529 = 2529;
		
		public const int Token2530 = 2530;
		
		public const int Token2531 = 2531;
		
		public const int Token2532 = 2532;
		
		public const int Token2533 = 2533;
		
		public const int Token2534 = 2534;
		
		public const int Token2535 = 2535;
		
		public const int Token2536 = 2536;
		
		public const int Token2537 = 2537;
		
		public const int Token2538 = 2538;
		
		public const int Token2539 = 2539;
		
		public const int Token2540 = 2540;
		
		public const int Token2541 = 2541;
		
		public const int Token2542 = 2542;
		
		public const int Token2543 = 2543;
		
		public const int Token2544 = 2544;
		
		public const int Token2545 = 2545;
		
		public const int Token2546 = 2546;
		
		public const int Token2547 = 2547;
		
		public const int Token2548 = 2548;
		
		public const int Token2549 = 2549;
		
		public const int Token2550 = 2550;
		
		public const int Token2551 = 2551;
		
		public const int Token2552 = 2552;
		
		public const int Token2553 = 2553;
		
		public const int Token2554 = 2554;
		
		public const int Token2555 = 2555;
		
		public const int Token2556 = 2556;
		
		public const int Token2557 = 2557;
		
		public const int Token2558 = 2558;
		
		public const int Token2559 = 2559;
		
		public const int Token2560 = 2560;
		
		public const int Token2561 = 2561;
		
		public const int Token2562 = 2562;
		
		public const int Token2563 = 2563;

		/// <summary>
		/// max and Max are two distinct members, since C# is case-sensitive. The lowercase form
		/// holds the lower value, 2564, and the capitalized form holds 2565. The same
		/// lowercase-first pattern repeats for min/Min and value/Value. Writing the wrong case
		/// compiles without error and gives the neighbouring number.
		/// </summary>
		public const int max = 2564;

		/// <summary>
		/// Max holds 2565, one above its lowercase twin. That tie between names equal apart from
		/// case is settled with lowercase first, the only place where case affects the order.
		/// </summary>
		public const int Max = 2565;
		
		public const int Token2566 = 2566;
		
		public const int Token2567 = 2567;
		
		public const int Token2568 = 2568;
		
		public const int Token2569 = 2569;
		
		public const int Token2570 = 2570;
		
		public const int Token2571 = 2571;
		
		public const int Token2572 = 2572;
		
		public const int Token2573 = 2573;
		
		public const int Token2574 = 2574;
		
		public const int Token2575 = 2575;
		
		public const int Token2576 = 2576;
		
		public const int Token2577 = 2577;
		
		public const int Token2578 = 2578;
		
		public const int Token2579 = 2579;
		
		public const int Token2580 = 2580;
		
		public const int Token2581 = 2581;
		
		public const int Token2582 = 2582;
		
		public const int Token2583 = 2583;
		
		public const int Token2584 = 2584;
		
		public const int Token2585 = 2585;
		
		public const int Token2586 = 2586;
		
		public const int Token2587 = 2587;
		
		public const int Token2588 = 2588;
		
		public const int Token2589 = 2589;
		
		public const int Token2590 = 2590;
		
		public const int Token2591 = 2591;
		
		public const int Token2592 = 2592;
		
		public const int Token2593 = 2593;
		
		public const int Token2594 = 2594;
		
		public const int Token2595 = 2595;
		
		public const int Token2596 = 2596;
		
		public const int Token2597 = 2597;
		
		public const int Token2598 = 2598;
		
		public const int Token2599 = 2599;
		
		public const int Token2600 = 2600;
		
		public const int Token2601 = 2601;
		
		public const int Token2602 = 2602;
		
		public const int Token2603 = 2603;
		
		public const int Token2604 = 2604;
		
		public const int Token2605 = 2605;
		
		public const int Token2606 = 2606;
		
		public const int Token2607 = 2607;
		
		public const int Token2608 = 2608;
		
		public const int Token2609 = 2609;
		
		public const int Token2610 = 2610;
		
		public const int Token2611 = 2611;
		
		public const int Token2612 = 2612;
		
		public const int Token2613 = 2613;
		
		public const int Token2614 = 2614;
		
		public const int Token2615 = 2615;
		
		public const int Token2616 = 2616;
		
		public const int Token2617 = 2617;
		
		public const int Token2618 = 2618;
		
		public const int Token2619 = 2619;
		
		public const int Token2620 = 2620;
		
		public const int Token2621 = 2621;
		
		public const int Token2622 = 2622;
		
		public const int Token2623 = 2623;
		
		public const int Token2624 = 2624;
		
		public const int Token2625 = 2625;
		
		public const int Token2626 = 2626;
		
		public const int Token2627 = 2627;
		
		public const int Token2628 = 2628;
		
		public const int Token2629 = 2629;
		
		public const int Token2630 = 2630;
		
		public const int Token2631 = 2631;
		
		public const int Token2632 = 2632;
		
		public const int Token2633 = 2633;

		/// <summary>
		/// min holds 2634, after Max's 2565 because "ma" sorts before "mi". Again the lowercase
		/// twin takes the lower of the two consecutive values.
		/// </summary>
		public const int min = 2634;

		/// <summary>
		/// Min holds 2635, one above min. After it, Token2636 through Token2682 continue up to
		/// Month.
		/// </summary>
		public const int Min = 2635;
		
		public const int Token2636 = 2636;
		
		public const int Token2637 = 2637;
		
		public const int Token2638 = 2638;
		
		public const int Token2639 = 2639;
		
		public const int Token2640 = 2640;
		
		public const int Token2641 = 2641;
		
		public const int Token2642 = 2642;
		
		public const int Token2643 = 2643;
		
		public const int Token2644 = 2644;
		
		public const int Token2645 = 2645;
		
		public const int Token2646 = 2646;
		
		public const int Token2647 = 2647;
		
		public const int Token2648 = 2648;
		
		public const int Token2649 = 2649;
		
		public const int Token2650 = 2650;
		
		public const int Token2651 = 2651;
		
		public const int Token2652 = 2652;
		
		public const int Token2653 = 2653;
		
		public const int Token2654 = 2654;
		
		public const int Token2655 = 2655;
		
		public const int Token2656 = 2656;
		
		public const int Token2657 = 2657;
		
		public const int Token2658 = 2658;
		
		public const int Token2659 = 2659;
		
		public const int Token2660 = 2660;
		
		public const int Token2661 = 2661;
		
		public const int Token2662 = 2662;
		
		public const int Token2663 = 2663;
		
		public const int Token2664 = 2664;
		
		public const int Token2665 = 2665;
		
		public const int Token2666 = 2666;
		
		public const int Token2667 = 2667;
		
		public const int Token2668 = 2668;
		
		public const int Token2669 = 2669;
		
		public const int Token2670 = 2670;
		
		public const int Token2671 = 2671;
		
		public const int Token2672 = 2672;
		
		public const int Token2673 = 2673;
		
		public const int Token2674 = 2674;
		
		public const int Token2675 = 2675;
		
		public const int Token2676 = 2676;
		
		public const int Token2677 = 2677;
		
		public const int Token2678 = 2678;
		
		public const int Token2679 = 2679;
		
		public const int Token2680 = 2680;
		
		public const int Token2681 = 2681;

		public const int Token2682 = 2682;

		/// <summary>
		/// Month holds 2683, with Token2682 just above. It sorts after min and Min because "mo"
		/// follows "mi".
		/// </summary>
		public const int Month = 2683;
		
		public const int Token2684 = 2684;
		
		public const int Token2685 = 2685;
		
		public const int Token2686 = 2686;
		
		public const int Token2687 = 2687;
		
		public const int Token2688 = 2688;
		
		public const int Token2689 = 2689;
		
		public const int Token2690 = 2690;
		
		public const int Token2691 = 2691;
		
		public const int Token2692 = 2692;
		
		public const int Token2693 = 2693;
		
		public const int Token2694 = 2694;
		
		public const int Token2695 = 2695;
		
		public const int Token2696 = 2696;
		
		public const int Token2697 = 2697;
		
		public const int Token2698 = 2698;
		
		public const int Token2699 = 2699;
		
		public const int Token2700 = 2700;
		
		public const int Token2701 = 2701;
		
		public const int Token2702 = 2702;
		
		public const int Token2703 = 2703;
		
		public const int Token2704 = 2704;
		
		public const int Token2705 = 2705;
		
		public const int Token2706 = 2706;
		
		public const int Token2707 = 2707;
		
		public const int Token2708 = 2708;
		
		public const int Token2709 = 2709;
		
		public const int Token2710 = 2710;
		
		public const int Token2711 = 2711;
		
		public const int Token2712 = 2712;
		
		public const int Token2713 = 2713;
		
		public const int Token2714 = 2714;
		
		public const int Token2715 = 2715;
		
		public const int Token2716 = 2716;
		
		public const int Token2717 = 2717;
		
		public const int Token2718 = 2718;
		
		public const int Token2719 = 2719;
		
		public const int Token2720 = 2720;
		
		public const int Token2721 = 2721;
		
		public const int Token2722 = 2722;
		
		public const int Token2723 = 2723;
		
		public const int Token2724 = 2724;
		
		public const int Token2725 = 2725;
		
		public const int Token2726 = 2726;
		
		public const int Token2727 = 2727;
		
		public const int Token2728 = 2728;
		
		public const int Token2729 = 2729;
		
		public const int Token2730 = 2730;
		
		public const int Token2731 = 2731;
		
		public const int Token2732 = 2732;
		
		public const int Token2733 = 2733;
		
		public const int Token2734 = 2734;
		
		public const int Token2735 = 2735;
		
		public const int Token2736 = 2736;
		
		public const int Token2737 = 2737;
		
		public const int Token2738 = 2738;
		
		public const int Token2739 = 2739;
		
		public const int Token2740 = 2740;
		
		public const int Token2741 = 2741;
		
		public const int Token2742 = 2742;
		
		public const int Token2743 = 2743;
		
		public const int Token2744 = 2744;
		
		public const int Token2745 = 2745;
		
		public const int Token2746 = 2746;
		
		public const int Token2747 = 2747;
		
		public const int Token2748 = 2748;
		
		public const int Token2749 = 2749;
		
		public const int Token2750 = 2750;
		
		public const int Token2751 = 2751;
		
		public const int Token2752 = 2752;
		
		public const int Token2753 = 2753;
		
		public const int Token2754 = 2754;
		
		public const int Token2755 = 2755;

		/// <summary>
		/// Name holds 2756. It is a prefix of Namespace, so it sorts first and takes the smaller
		/// number, with Token2757 and Token2758 lying between them.
		/// </summary>
		public const int Name = 2756;
		
		public const int Token2757 = 2757;
		
		public const int Token2758 = 2758;

		/// <summary>
		/// Namespace holds 2759. Only the lowercase namespace is a C# keyword, so this capitalized
		/// member needs no @ prefix.
		/// </summary>
		public const int Namespace = 2759;
		
		public const int Token2760 = 2760;
		
		public const int Token2761 = 2761;
		
		public const int Token2762 = 2762;
		
		public const int Token2763 = 2763;
		
		public const int Token2764 = 2764;
		
		public const int Token2765 = 2765;
		
		public const int Token2766 = 2766;
		
		public const int Token2767 = 2767;
		
		public const int Token2768 = 2768;
		
		public const int Token2769 = 2769;
		
		public const int Token2770 = 2770;
		
		public const int Token2771 = 2771;
		
		public const int Token2772 = 2772;
		
		public const int Token2773 = 2773;
		
		public const int Token2774 = 2774;
		
		public const int Token2775 = 2775;
		
		public const int Token2776 = 2776;
		
		public const int Token2777 = 2777;
		
		public const int Token2778 = 2778;
		
		public const int Token2779 = 2779;
		
		public const int Token2780 = 2780;
		
		public const int Token2781 = 2781;
		
		public const int Token2782 = 2782;
		
		public const int Token2783 = 2783;
		
		public const int Token2784 = 2784;
		
		public const int Token2785 = 2785;
		
		public const int Token2786 = 2786;
		
		public const int Token2787 = 2787;
		
		public const int Token2788 = 2788;
		
		public const int Token2789 = 2789;
		
		public const int Token2790 = 2790;
		
		public const int Token2791 = 2791;
		
		public const int Token2792 = 2792;
		
		public const int Token2793 = 2793;
		
		public const int Token2794 = 2794;
		
		public const int Token2795 = 2795;
		
		public const int Token2796 = 2796;
		
		public const int Token2797 = 2797;
		
		public const int Token2798 = 2798;
		
		public const int Token2799 = 2799;
		
		public const int Token2800 = 2800;
		
		public const int Token2801 = 2801;
		
		public const int Token2802 = 2802;
		
		public const int Token2803 = 2803;
		
		public const int Token2804 = 2804;
		
		public const int Token2805 = 2805;
		
		public const int Token2806 = 2806;
		
		public const int Token2807 = 2807;
		
		public const int Token2808 = 2808;
		
		public const int Token2809 = 2809;
		
		public const int Token2810 = 2810;
		
		public const int Token2811 = 2811;
		
		public const int Token2812 = 2812;
		
		public const int Token2813 = 2813;
		
		public const int Token2814 = 2814;
		
		public const int Token2815 = 2815;
		
		public const int Token2816 = 2816;
		
		public const int Token2817 = 2817;
		
		public const int Token2818 = 2818;
		
		public const int Token2819 = 2819;
		
		public const int Token2820 = 2820;
		
		public const int Token2821 = 2821;
		
		public const int Token2822 = 2822;
		
		public const int Token2823 = 2823;
		
		public const int Token2824 = 2824;
		
		public const int Token2825 = 2825;
		
		public const int Token2826 = 2826;
		
		public const int Token2827 = 2827;
		
		public const int Token2828 = 2828;
		
		public const int Token2829 = 2829;
		
		public const int Token2830 = 2830;
		
		public const int Token2831 = 2831;
		
		public const int Token2832 = 2832;
		
		public const int Token2833 = 2833;
		
		public const int Token2834 = 2834;
		
		public const int Token2835 = 2835;
		
		public const int Token2836 = 2836;
		
		public const int Token2837 = 2837;
		
		public const int Token2838 = 2838;
		
		public const int Token2839 = 2839;
		
		public const int Token2840 = 2840;
		
		public const int Token2841 = 2841;
		
		public const int Token2842 = 2842;
		
		public const int Token2843 = 2843;
		
		public const int Token2844 = 2844;
		
		public const int Token2845 = 2845;
		
		public const int Token2846 = 2846;
		
		public const int Token2847 = 2847;
		
		public const int Token2848 = 2848;
		
		public const int Token2849 = 2849;
		
		public const int Token2850 = 2850;
		
		public const int Token2851 = 2851;
		
		public const int Token2852 = 2852;
		
		public const int Token2853 = 2853;
		
		public const int Token2854 = 2854;
		
		public const int Token2855 = 2855;
		
		public const int Token2856 = 2856;
		
		public const int Token2857 = 2857;
		
		public const int Token2858 = 2858;
		
		public const int Token2859 = 2859;
		
		public const int Token2860 = 2860;
		
		public const int Token2861 = 2861;
		
		public const int Token2862 = 2862;
		
		public const int Token2863 = 2863;
		
		public const int Token2864 = 2864;
		
		public const int Token2865 = 2865;
		
		public const int Token2866 = 2866;
		
		public const int Token2867 = 2867;
		
		public const int Token2868 = 2868;
		
		public const int Token2869 = 2869;
		
		public const int Token2870 = 2870;
		
		public const int Token2871 = 2871;
		
		public const int Token2872 = 2872;
		
		public const int Token2873 = 2873;
		
		public const int Token2874 = 2874;
		
		public const int Token2875 = 2875;
		
		public const int Token2876 = 2876;
		
		public const int Token2877 = 2877;
		
		public const int Token2878 = 2878;
		
		public const int Token2879 = 2879;
		
		public const int Token2880 = 2880;
		
		public const int Token2881 = 2881;
		
		public const int Token2882 = 2882;
		
		public const int Token2883 = 2883;
		
		public const int Token2884 = 2884;
		
		public const int Token2885 = 2885;
		
		public const int Token2886 = 2886;
		
		public const int Token2887 = 2887;
		
		public const int Token2888 = 2888;
		
		public const int Token2889 = 2889;
		
		public const int Token2890 = 2890;
		
		public const int Token2891 = 2891;
		
		public const int Token2892 = 2892;
		
		public const int Token2893 = 2893;
		
		public const int Token2894 = 2894;
		
		public const int Token2895 = 2895;
		
		public const int Token2896 = 2896;
		
		public const int Token2897 = 2897;
		
		public const int Token2898 = 2898;
		
		public const int Token2899 = 2899;
		
		public const int Token2900 = 2900;
		
		public const int Token2901 = 2901;
		
		public const int Token2902 = 2902;
		
		public const int Token2903 = 2903;
		
		public const int Token2904 = 2904;
		
		public const int Token2905 = 2905;
		
		public const int Token2906 = 2906;
		
		public const int Token2907 = 2907;
		
		public const int Token2908 = 2908;
		
		public const int Token2909 = 2909;
		
		public const int Token2910 = 2910;
		
		public const int Token2911 = 2911;
		
		public const int Token2912 = 2912;
		
		public const int Token2913 = 2913;
		
		public const int Token2914 = 2914;
		
		public const int Token2915 = 2915;
		
		public const int Token2916 = 2916;
		
		public const int Token2917 = 2917;
		
		public const int Token2918 = 2918;
		
		public const int Token2919 = 2919;
		
		public const int Token2920 = 2920;
		
		public const int Token2921 = 2921;
		
		public const int Token2922 = 2922;
		
		public const int Token2923 = 2923;
		
		public const int Token2924 = 2924;
		
		public const int Token2925 = 2925;
		
		public const int Token2926 = 2926;
		
		public const int Token2927 = 2927;
		
		public const int Token2928 = 2928;
		
		public const int Token2929 = 2929;
		
		public const int Token2930 = 2930;
		
		public const int Token2931 = 2931;
		
		public const int Token2932 = 2932;
		
		public const int Token2933 = 2933;
		
		public const int Token2934 = 2934;
		
		public const int Token2935 = 2935;
		
		public const int Token2936 = 2936;
		
		public const int Token2937 = 2937;
		
		public const int Token2938 = 2938;
		
		public const int Token2939 = 2939;
		
		public const int Token2940 = 2940;
		
		public const int Token2941 = 2941;
		
		public const int Token2942 = 2942;
		
		public const int Token2943 = 2943;
		
		public const int Token2944 = 2944;
		
		public const int Token2945 = 2945;
		
		public const int Token2946 = 2946;
		
		public const int Token2947 = 2947;
		
		public const int Token2948 = 2948;
		
		public const int Token2949 = 2949;
		
		public const int Token2950 = 2950;
		
		public const int Token2951 = 2951;
		
		public const int Token2952 = 2952;
		
		public const int Token2953 = 2953;
		
		public const int Token2954 = 2954;
		
		public const int Token2955 = 2955;
		
		public const int Token2956 = 2956;
		
		public const int Token2957 = 2957;
		
		public const int Token2958 = 2958;
		
		public const int Token2959 = 2959;
		
		public const int Token2960 = 2960;
		
		public const int Token2961 = 2961;
		
		public const int Token2962 = 2962;
		
		public const int Token2963 = 2963;
		
		public const int Token2964 = 2964;
		
		public const int Token2965 = 2965;
		
		public const int Token2966 = 2966;
		
		public const int Token2967 = 2967;
		
		public const int Token2968 = 2968;
		
		public const int Token2969 = 2969;
		
		public const int Token2970 = 2970;
		
		public const int Token2971 = 2971;
		
		public const int Token2972 = 2972;
		
		public const int Token2973 = 2973;
		
		public const int Token2974 = 2974;
		
		public const int Token2975 = 2975;
		
		public const int Token2976 = 2976;
		
		public const int Token2977 = 2977;
		
		public const int Token2978 = 2978;
		
		public const int Token2979 = 2979;
		
		public const int Token2980 = 2980;
		
		public const int Token2981 = 2981;
		
		public const int Token2982 = 2982;
		
		public const int Token2983 = 2983;
		
		public const int Token2984 = 2984;
		
		public const int Token2985 = 2985;

		public const int op = 2986;
		
		public const int Token2987 = 2987;
		
		public const int Token2988 = 2988;
		
		public const int Token2989 = 2989;
		
		public const int Token2990 = 2990;
		
		public const int Token2991 = 2991;
		
		public const int Token2992 = 2992;
		
		public const int Token2993 = 2993;
		
		public const int Token2994 = 2994;
		
		public const int Token2995 = 2995;
		
		public const int Token2996 = 2996;
		
		public const int Token2997 = 2997;
		
		public const int Token2998 = 2998;
		
		public const int Token2999 = 2999;
		
		public const int Token3000 = 3000;
		
		public const int Token3001 = 3001;
		
		public const int Token3002 = 3002;
		
		public const int Token3003 = 3003;
		
		public const int Token3004 = 3004;
		
		public const int Token3005 = 3005;
		
		public const int Token3006 = 3006;
		
		public const int Token3007 = 3007;
		
		public const int Token3008 = 3008;
		
		public const int Token3009 = 3009;
		
		public const int Token3010 = 3010;
		
		public const int Token3011 = 3011;
		
		public const int Token3012 = 3012;
		
		public const int Token3013 = 3013;
		
		public const int Token3014 = 3014;
		
		public const int Token3015 = 3015;
		
		public const int Token3016 = 3016;
		
		public const int Token3017 = 3017;
		
		public const int Token3018 = 3018;
		
		public const int Token3019 = 3019;
		
		public const int Token3020 = 3020;
		
		public const int Token3021 = 3021;
		
		public const int Token3022 = 3022;
		
		public const int Token3023 = 3023;
		
		public const int Token3024 = 3024;
		
		public const int Token3025 = 3025;
		
		public const int Token3026 = 3026;
		
		public const int Token3027 = 3027;
		
		public const int Token3028 = 3028;
		
		public const int Token3029 = 3029;
		
		public const int Token3030 = 3030;
		
		public const int Token3031 = 3031;
		
		public const int Token3032 = 3032;
		
		public const int Token3033 = 3033;
		
		public const int Token3034 = 3034;
		
		public const int Token3035 = 3035;
		
		public const int Token3036 = 3036;
		
		public const int Token3037 = 3037;
		
		public const int Token3038 = 3038;
		
		public const int Token3039 = 3039;
		
		public const int Token3040 = 3040;
		
		public const int Token3041 = 3041;
		
		public const int Token3042 = 3042;
		
		public const int Token3043 = 3043;
		
		public const int Token3044 = 3044;
		
		public const int Token3045 = 3045;
		
		public const int Token3046 = 3046;
		
		public const int Token3047 = 3047;
		
		public const int Token3048 = 3048;
		
		public const int Token3049 = 3049;
		
		public const int Token3050 = 3050;
		
		public const int Token3051 = 3051;
		
		public const int Token3052 = 3052;
		
		public const int Token3053 = 3053;
		
		public const int Token3054 = 3054;
		
		public const int Token3055 = 3055;
		
		public const int Token3056 = 3056;
		
		public const int Token3057 = 3057;

		/// <summary>
		/// Page holds 3058. Because it is a prefix of Pages, it sorts first, and the values follow:
		/// 3058, then Pages at 3081.
		/// </summary>
		public const int Page = 3058;
		
		public const int Token3059 = 3059;
		
		public const int Token3060 = 3060;
		
		public const int Token3061 = 3061;
		
		public const int Token3062 = 3062;
		
		public const int Token3063 = 3063;
		
		public const int Token3064 = 3064;
		
		public const int Token3065 = 3065;
		
		public const int Token3066 = 3066;
		
		public const int Token3067 = 3067;
		
		public const int Token3068 = 3068;
		
		public const int Token3069 = 3069;
		
		public const int Token3070 = 3070;
		
		public const int Token3071 = 3071;
		
		public const int Token3072 = 3072;
		
		public const int Token3073 = 3073;
		
		public const int Token3074 = 3074;
		
		public const int Token3075 = 3075;
		
		public const int Token3076 = 3076;
		
		public const int Token3077 = 3077;
		
		public const int Token3078 = 3078;
		
		public const int Token3079 = 3079;
		
		public const int Token3080 = 3080;
		
		/// <summary>
		/// Pages holds 3081, placed after Page by the prefix rule and before Properties at 3297
		/// because "pa" sorts before "pr".
		/// </summary>
		public const int Pages = 3081;
		
		public const int Token3082 = 3082;
		
		public const int Token3083 = 3083;
		
		public const int Token3084 = 3084;
		
		public const int Token3085 = 3085;
		
		public const int Token3086 = 3086;
		
		public const int Token3087 = 3087;
		
		public const int Token3088 = 3088;
		
		public const int Token3089 = 3089;
		
		public const int Token3090 = 3090;
		
		public const int Token3091 = 3091;
		
		public const int Token3092 = 3092;
		
		public const int Token3093 = 3093;
		
		public const int Token3094 = 3094;
		
		public const int Token3095 = 3095;
		
		public const int Token3096 = 3096;
		
		public const int Token3097 = 3097;
		
		public const int Token3098 = 3098;
		
		public const int Token3099 = 3099;
		
		public const int Token3100 = 3100;
		
		public const int Token3101 = 3101;
		
		public const int Token3102 = 3102;
		
		public const int Token3103 = 3103;
		
		public const int Token3104 = 3104;
		
		public const int Token3105 = 3105;
		
		public const int Token3106 = 3106;
		
		public const int Token3107 = 3107;
		
		public const int Token3108 = 3108;
		
		public const int Token3109 = 3109;
		
		public const int Token3110 = 3110;
		
		public const int Token3111 = 3111;
		
		public const int Token3112 = 3112;
		
		public const int Token3113 = 3113;
		
		public const int Token3114 = 3114;
		
		public const int Token3115 = 3115;
		
		public const int Token3116 = 3116;
		
		public const int Token3117 = 3117;
		
		public const int Token3118 = 3118;
		
		public const int Token3119 = 3119;
		
		public const int Token3120 = 3120;
		
		public const int Token3121 = 3121;
		
		public const int Token3122 = 3122;
		
		public const int Token3123 = 3123;
		
		public const int Token3124 = 3124;
		
		public const int Token3125 = 3125;
		
		public const int Token3126 = 3126;
		
		public const int Token3127 = 3127;
		
		public const int Token3128 = 3128;
		
		public const int Token3129 = 3129;
		
		public const int Token3130 = 3130;
		
		public const int Token3131 = 3131;
		
		public const int Token3132 = 3132;
		
		public const int Token3133 = 3133;
		
		public const int Token3134 = 3134;
		
		public const int Token3135 = 3135;
		
		public const int Token3136 = 3136;
		
		public const int Token3137 = 3137;
		
		public const int Token3138 = 3138;
		
		public const int Token3139 = 3139;
		
		public const int Token3140 = 3140;
		
		public const int Token3141 = 3141;
		
		public const int Token3142 = 3142;
		
		public const int Token3143 = 3143;
		
		public const int Token3144 = 3144;
		
		public const int Token3145 = 3145;
		
		public const int Token3146 = 3146;
		
		public const int Token3147 = 3147;
		
		public const int Token3148 = 3148;
		
		public const int Token3149 = 3149;
		
		public const int Token3150 = 3150;
		
		public const int Token3151 = 3151;
		
		public const int Token3152 = 3152;
		
		public const int Token3153 = 3153;
		
		public const int Token3154 = 3154;
		
		public const int Token3155 = 3155;
		
		public const int Token3156 = 3156;
		
		public const int Token3157 = 3157;
		
		public const int Token3158 = 3158;
		
		public const int Token3159 = 3159;
		
		public const int Token3160 = 3160;
		
		public const int Token3161 = 3161;
		
		public const int Token3162 = 3162;
		
		public const int Token3163 = 3163;
		
		public const int Token3164 = 3164;
		
		public const int Token3165 = 3165;
		
		public const int Token3166 = 3166;
		
		public const int Token3167 = 3167;
		
		public const int Token3168 = 3168;
		
		public const int Token3169 = 3169;
		
		public const int Token3170 = 3170;
		
		public const int Token3171 = 3171;
		
		public const int Token3172 = 3172;
		
		public const int Token3173 = 3173;
		
		public const int Token3174 = 3174;
		
		public const int Token3175 = 3175;
		
		public const int Token3176 = 3176;
		
		public const int Token3177 = 3177;
		
		public const int Token3178 = 3178;
		
		public const int Token3179 = 3179;
		
		public const int Token3180 = 3180;
		
		public const int Token3181 = 3181;
		
		public const int Token3182 = 3182;
		
		public const int Token3183 = 3183;
		
		public const int Token3184 = 3184;
		
		public const int Token3185 = 3185;
		
		public const int Token3186 = 3186;
		
		public const int Token3187 = 3187;
		
		public const int Token3188 = 3188;
		
		public const int Token3189 = 3189;
		
		public const int Token3190 = 3190;
		
		public const int Token3191 = 3191;
		
		public const int Token3192 = 3192;
		
		public const int Token3193 = 3193;
		
		public const int Token3194 = 3194;
		
		public const int Token3195 = 3195;
		
		public const int Token3196 = 3196;
		
		public const int Token3197 = 3197;
		
		public const int Token3198 = 3198;
		
		public const int Token3199 = 3199;
		
		public const int Token3200 = 3200;
		
		public const int Token3201 = 3201;
		
		public const int Token3202 = 3202;
		
		public const int Token3203 = 3203;
		
		public const int Token3204 = 3204;
		
		public const int Token3205 = 3205;
		
		public const int Token3206 = 3206;
		
		public const int Token3207 = 3207;
		
		public const int Token3208 = 3208;
		
		public const int Token3209 = 3209;
		
		public const int Token3210 = 3210;
		
		public const int Token3211 = 3211;
		
		public const int Token3212 = 3212;
		
		public const int Token3213 = 3213;
		
		public const int Token3214 = 3214;
		
		public const int Token3215 = 3215;
		
		public const int Token3216 = 3216;
		
		public const int Token3217 = 3217;
		
		public const int Token3218 = 3218;
		
		public const int Token3219 = 3219;
		
		public const int Token3220 = 3220;
		
		public const int Token3221 = 3221;
		
		public const int Token3222 = 3222;
		
		public const int Token3223 = 3223;
		
		public const int Token3224 = 3224;
		
		public const int Token3225 = 3225;
		
		public const int Token3226 = 3226;
		
		public const int Token3227 = 3227;
		
		public const int Token3228 = 3228;
		
		public const int Token3229 = 3229;
		
		public const int Token3230 = 3230;
		
		public const int Token3231 = 3231;
		
		public const int Token3232 = 3232;
		
		public const int Token3233 = 3233;
		
		public const int Token3234 = 3234;
		
		public const int Token3235 = 3235;
		
		public const int Token3236 = 3236;
		
		public const int Token3237 = 3237;
		
		public const int Token3238 = 3238;
		
		public const int Token3239 = 3239;
		
		public const int Token3240 = 3240;
		
		public const int Token3241 = 3241;
		
		public const int Token3242 = 3242;
		
		public const int Token3243 = 3243;
		
		public const int Token3244 = 3244;
		
		public const int Token3245 = 3245;
		
		public const int Token3246 = 3246;
		
		public const int Token3247 = 3247;
		
		public const int Token3248 = 3248;
		
		public const int Token3249 = 3249;
		
		public const int Token3250 = 3250;
		
		public const int Token3251 = 3251;
		
		public const int Token3252 = 3252;
		
		public const int Token3253 = 3253;
		
		public const int Token3254 = 3254;
		
		public const int Token3255 = 3255;
		
		public const int Token3256 = 3256;
		
		public const int Token3257 = 3257;
		
		public const int Token3258 = 3258;
		
		public const int Token3259 = 3259;
		
		public const int Token3260 = 3260;
		
		public const int Token3261 = 3261;
		
		public const int Token3262 = 3262;
		
		public const int Token3263 = 3263;
		
		public const int Token3264 = 3264;
		
		public const int Token3265 = 3265;
		
		public const int Token3266 = 3266;
		
		public const int Token3267 = 3267;
		
		public const int Token3268 = 3268;
		
		public const int Token3269 = 3269;
		
		public const int Token3270 = 3270;
		
		public const int Token3271 = 3271;
		
		public const int Token3272 = 3272;
		
		public const int Token3273 = 3273;
		
		public const int Token3274 = 3274;
		
		public const int Token3275 = 3275;
		
		public const int Token3276 = 3276;
		
		public const int Token3277 = 3277;
		
		public const int Token3278 = 3278;
		
		public const int Token3279 = 3279;
		
		public const int Token3280 = 3280;
		
		public const int Token3281 = 3281;
		
		public const int Token3282 = 3282;
		
		public const int Token3283 = 3283;
		
		public const int Token3284 = 3284;
		
		public const int Token3285 = 3285;
		
		public const int Token3286 = 3286;
		
		public const int Token3287 = 3287;
		
		public const int Token3288 = 3288;
		
		public const int Token3289 = 3289;
		
		public const int Token3290 = 3290;
		
		public const int Token3291 = 3291;
		
		public const int Token3292 = 3292;
		
		public const int Token3293 = 3293;
		
		public const int Token3294 = 3294;
		
		public const int Token3295 = 3295;
		
		public const int Token3296 = 3296;

		/// <summary>
		/// Properties holds 3297. It sorts before Publisher ("pr" before "pu"), so its value is the
		/// lower of the two.
		/// </summary>
		public const int Properties = 3297;
		
		public const int Token3298 = 3298;
		
		public const int Token3299 = 3299;
		
		public const int Token3300 = 3300;
		
		public const int Token3301 = 3301;
		
		public const int Token3302 = 3302;
		
		public const int Token3303 = 3303;
		
		public const int Token3304 = 3304;
		
		public const int Token3305 = 3305;
		
		public const int Token3306 = 3306;
		
		public const int Token3307 = 3307;
		
		public const int Token3308 = 3308;
		
		public const int Token3309 = 3309;
		
		public const int Token3310 = 3310;
		
		public const int Token3311 = 3311;
		
		public const int Token3312 = 3312;
		
		public const int Token3313 = 3313;
		
		public const int Token3314 = 3314;
		
		public const int Token3315 = 3315;
		
		public const int Token3316 = 3316;
		
		public const int Token3317 = 3317;
		
		public const int Token3318 = 3318;
		
		public const int Token3319 = 3319;
		
		public const int Token3320 = 3320;
		
		public const int Token3321 = 3321;
		
		public const int Token3322 = 3322;
		
		public const int Token3323 = 3323;
		
		public const int Token3324 = 3324;
		
		public const int Token3325 = 3325;
		
		public const int Token3326 = 3326;

		/// <summary>
		/// Publisher holds 3327 and is the last word-named code beginning with p. The one-letter
		/// name at 3354 comes next in value and in sort order.
		/// </summary>
		public const int Publisher = 3327;
		
		public const int Token3328 = 3328;
		
		public const int Token3329 = 3329;
		
		public const int Token3330 = 3330;
		
		public const int Token3331 = 3331;
		
		public const int Token3332 = 3332;
		
		public const int Token3333 = 3333;
		
		public const int Token3334 = 3334;
		
		public const int Token3335 = 3335;
		
		public const int Token3336 = 3336;
		
		public const int Token3337 = 3337;
		
		public const int Token3338 = 3338;
		
		public const int Token3339 = 3339;
		
		public const int Token3340 = 3340;
		
		public const int Token3341 = 3341;
		
		public const int Token3342 = 3342;
		
		public const int Token3343 = 3343;
		
		public const int Token3344 = 3344;
		
		public const int Token3345 = 3345;
		
		public const int Token3346 = 3346;
		
		public const int Token3347 = 3347;
		
		public const int Token3348 = 3348;
		
		public const int Token3349 = 3349;
		
		public const int Token3350 = 3350;
		
		public const int Token3351 = 3351;
		
		public const int Token3352 = 3352;
		
		public const int Token3353 = 3353;
		
		public const int r = 3354;
		
		public const int Token3355 = 3355;
		
		public const int Token3356 = 3356;
		
		public const int Token3357 = 3357;
		
		public const int Token3358 = 3358;
		
		public const int Token3359 = 3359;
		
		public const int Token3360 = 3360;
		
		public const int Token3361 = 3361;
		
		public const int Token3362 = 3362;
		
		public const int Token3363 = 3363;
		
		public const int Token3364 = 3364;
		
		public const int Token3365 = 3365;
		
		public const int Token3366 = 3366;
		
		public const int Token3367 = 3367;
		
		public const int Token3368 = 3368;
		
		public const int Token3369 = 3369;
		
		public const int Token3370 = 3370;
		
		public const int Token3371 = 3371;
		
		public const int Token3372 = 3372;
		
		public const int Token3373 = 3373;
		
		public const int Token3374 = 3374;
		
		public const int Token3375 = 3375;
		
		public const int Token3376 = 3376;
		
		public const int Token3377 = 3377;
		
		public const int Token3378 = 3378;
		
		public const int Token3379 = 3379;
		
		public const int Token3380 = 3380;
		
		public const int Token3381 = 3381;
		
		public const int Token3382 = 3382;
		
		public const int Token3383 = 3383;
		
		public const int Token3384 = 3384;
		
		public const int Token3385 = 3385;
		
		public const int Token3386 = 3386;
		
		public const int Token3387 = 3387;
		
		public const int Token3388 = 3388;
		
		public const int Token3389 = 3389;
		
		public const int Token3390 = 3390;
		
		public const int Token3391 = 3391;
		
		public const int Token3392 = 3392;
		
		public const int Token3393 = 3393;
		
		public const int Token3394 = 3394;
		
		public const int Token3395 = 3395;
		
		public const int Token3396 = 3396;
		
		public const int Token3397 = 3397;
		
		public const int Token3398 = 3398;
		
		public const int Token3399 = 3399;
		
		public const int Token3400 = 3400;
		
		public const int Token3401 = 3401;
		
		public const int Token3402 = 3402;
		
		public const int Token3403 = 3403;
		
		public const int Token3404 = 3404;
		
		public const int Token3405 = 3405;
		
		public const int Token3406 = 3406;
		
		public const int Token3407 = 3407;
		
		public const int Token3408 = 3408;
		
		public const int Token3409 = 3409;
		
		public const int Token3410 = 3410;
		
		public const int Token3411 = 3411;
		
		public const int Token3412 = 3412;
		
		public const int Token3413 = 3413;
		
		public const int Token3414 = 3414;
		
		public const int Token3415 = 3415;
		
		public const int Token3416 = 3416;
		
		public const int Token3417 = 3417;
		
		public const int Token3418 = 3418;
		
		public const int Token3419 = 3419;
		
		public const int Token3420 = 3420;
		
		public const int Token3421 = 3421;
		
		public const int Token3422 = 3422;
		
		public const int Token3423 = 3423;
		
		public const int Token3424 = 3424;
		
		public const int Token3425 = 3425;
		
		public const int Token3426 = 3426;
		
		public const int Token3427 = 3427;
		
		public const int Token3428 = 3428;
		
		public const int Token3429 = 3429;
		
		public const int Token3430 = 3430;
		
		public const int Token3431 = 3431;
		
		public const int Token3432 = 3432;
		
		public const int Token3433 = 3433;
		
		public const int Token3434 = 3434;
		
		public const int Token3435 = 3435;
		
		public const int Token3436 = 3436;
		
		public const int Token3437 = 3437;
		
		public const int Token3438 = 3438;
		
		public const int Token3439 = 3439;
		
		public const int Token3440 = 3440;
		
		public const int Token3441 = 3441;
		
		public const int Token3442 = 3442;
		
		public const int Token3443 = 3443;
		
		public const int Token3444 = 3444;
		
		public const int Token3445 = 3445;
		
		public const int Token3446 = 3446;
		
		public const int Token3447 = 3447;
		
		public const int Token3448 = 3448;
		
		public const int Token3449 = 3449;
		
		public const int Token3450 = 3450;
		
		public const int Token3451 = 3451;
		
		public const int Token3452 = 3452;
		
		public const int Token3453 = 3453;
		
		public const int Token3454 = 3454;
		
		public const int Token3455 = 3455;
		
		public const int Token3456 = 3456;
		
		public const int Token3457 = 3457;
		
		public const int Token3458 = 3458;
		
		public const int Token3459 = 3459;
		
		public const int Token3460 = 3460;
		
		public const int Token3461 = 3461;
		
		public const int Token3462 = 3462;
		
		public const int Token3463 = 3463;
		
		public const int Token3464 = 3464;
		
		public const int Token3465 = 3465;
		
		public const int Token3466 = 3466;
		
		public const int Token3467 = 3467;
		
		public const int Token3468 = 3468;
		
		public const int Token3469 = 3469;
		
		public const int Token3470 = 3470;
		
		public const int Token3471 = 3471;
		
		public const int Token3472 = 3472;
		
		public const int Token3473 = 3473;
		
		public const int Token3474 = 3474;
		
		public const int Token3475 = 3475;
		
		public const int Token3476 = 3476;
		
		public const int Token3477 = 3477;
		
		public const int Token3478 = 3478;
		
		public const int Token3479 = 3479;
		
		public const int Token3480 = 3480;
		
		public const int Token3481 = 3481;
		
		public const int Token3482 = 3482;
		
		public const int Token3483 = 3483;
		
		public const int Token3484 = 3484;
		
		public const int Token3485 = 3485;
		
		public const int Token3486 = 3486;
		
		public const int Token3487 = 3487;
		
		public const int Token3488 = 3488;
		
		public const int Token3489 = 3489;
		
		public const int Token3490 = 3490;
		
		public const int Token3491 = 3491;
		
		public const int Token3492 = 3492;
		
		public const int Token3493 = 3493;
		
		public const int Token3494 = 3494;
		
		public const int Token3495 = 3495;
		
		public const int Token3496 = 3496;
		
		public const int Token3497 = 3497;
		
		public const int Token3498 = 3498;
		
		public const int Token3499 = 3499;
		
		public const int Token3500 = 3500;
		
		public const int Token3501 = 3501;
		
		public const int Token3502 = 3502;
		
		public const int Token3503 = 3503;
		
		public const int Token3504 = 3504;
		
		public const int Token3505 = 3505;
		
		public const int Token3506 = 3506;
		
		public const int Token3507 = 3507;
		
		public const int Token3508 = 3508;
		
		public const int Token3509 = 3509;
		
		public const int Token3510 = 3510;
		
		public const int Token3511 = 3511;
		
		public const int Token3512 = 3512;
		
		public const int Token3513 = 3513;
		
		public const int Token3514 = 3514;
		
		public const int Token3515 = 3515;
		
		public const int Token3516 = 3516;
		
		public const int Token3517 = 3517;
		
		public const int Token3518 = 3518;
		
		public const int Token3519 = 3519;
		
		public const int Token3520 = 3520;
		
		public const int Token3521 = 3521;
		
		public const int Token3522 = 3522;
		
		public const int Token3523 = 3523;
		
		public const int Token3524 = 3524;
		
		public const int Token3525 = 3525;
		
		public const int Token3526 = 3526;
		
		public const int Token3527 = 3527;
		
		public const int Token3528 = 3528;
		
		public const int Token3529 = 3529;
		
		public const int Token3530 = 3530;
		
		public const int Token3531 = 3531;
		
		public const int Token3532 = 3532;
		
		public const int Token3533 = 3533;
		
		public const int Token3534 = 3534;
		
		public const int Token3535 = 3535;
		
		public const int Token3536 = 3536;
		
		public const int Token3537 = 3537;
		
		public const int Token3538 = 3538;
		
		public const int Token3539 = 3539;
		
		public const int Token3540 = 3540;
		
		public const int Token3541 = 3541;
		
		public const int Token3542 = 3542;
		
		public const int Token3543 = 3543;
		
		public const int Token3544 = 3544;
		
		public const int Token3545 = 3545;
		
		public const int Token3546 = 3546;
		
		public const int Token3547 = 3547;
		
		public const int Token3548 = 3548;
		
		public const int Token3549 = 3549;
		
		public const int Token3550 = 3550;
		
		public const int Token3551 = 3551;
		
		public const int Token3552 = 3552;
		
		public const int Token3553 = 3553;
		
		public const int Token3554 = 3554;
		
		public const int Token3555 = 3555;
		
		public const int Token3556 = 3556;
		
		public const int Token3557 = 3557;
		
		public const int Token3558 = 3558;
		
		public const int Token3559 = 3559;
		
		public const int Token3560 = 3560;
		
		public const int Token3561 = 3561;
		
		public const int Token3562 = 3562;
		
		public const int Token3563 = 3563;
		
		public const int Token3564 = 3564;
		
		public const int Token3565 = 3565;
		
		public const int Token3566 = 3566;
		
		public const int Token3567 = 3567;
		
		public const int Token3568 = 3568;
		
		public const int Token3569 = 3569;
		
		public const int Token3570 = 3570;
		
		public const int Token3571 = 3571;
		
		public const int Token3572 = 3572;
		
		public const int Token3573 = 3573;
		
		public const int Token3574 = 3574;
		
		public const int Token3575 = 3575;
		
		public const int Token3576 = 3576;
		
		public const int Token3577 = 3577;
		
		public const int Token3578 = 3578;
		
		public const int Token3579 = 3579;
		
		public const int Token3580 = 3580;
		
		public const int Token3581 = 3581;
		
		public const int Token3582 = 3582;
		
		public const int Token3583 = 3583;
		
		public const int Token3584 = 3584;
		
		public const int Token3585 = 3585;
		
		public const int Token3586 = 3586;
		
		public const int Token3587 = 3587;
		
		public const int Token3588 = 3588;
		
		public const int Token3589 = 3589;
		
		public const int Token3590 = 3590;
		
		public const int Token3591 = 3591;
		
		public const int Token3592 = 3592;
		
		public const int Token3593 = 3593;
		
		public const int Token3594 = 3594;
		
		public const int Token3595 = 3595;
		
		public const int Token3596 = 3596;
		
		public const int Token3597 = 3597;
		
		public const int Token3598 = 3598;
		
		public const int Token3599 = 3599;
		
		public const int Token3600 = 3600;
		
		public const int Token3601 = 3601;
		
		public const int Token3602 = 3602;
		
		public const int Token3603 = 3603;
		
		public const int Token3604 = 3604;
		
		public const int Token3605 = 3605;
		
		public const int Token3606 = 3606;
		
		public const int Token3607 = 3607;
		
		public const int Token3608 = 3608;
		
		public const int Token3609 = 3609;
		
		public const int Token3610 = 3610;
		
		public const int Token3611 = 3611;
		
		public const int Token3612 = 3612;
		
		public const int Token3613 = 3613;
		
		public const int Token3614 = 3614;
		
		public const int Token3615 = 3615;
		
		public const int Token3616 = 3616;
		
		public const int Token3617 = 3617;
		
		public const int Token3618 = 3618;
		
		public const int Token3619 = 3619;
		
		public const int Token3620 = 3620;
		
		public const int Token3621 = 3621;
		
		public const int Token3622 = 3622;
		
		public const int Token3623 = 3623;
		
		public const int Token3624 = 3624;
		
		public const int Token3625 = 3625;
		
		public const int Token3626 = 3626;
		
		public const int Token3627 = 3627;
		
		public const int Token3628 = 3628;
		
		public const int Token3629 = 3629;
		
		public const int Token3630 = 3630;
		
		public const int Token3631 = 3631;
		
		public const int Token3632 = 3632;
		
		public const int Token3633 = 3633;
		
		public const int Token3634 = 3634;
		
		public const int Token3635 = 3635;
		
		public const int Token3636 = 3636;
		
		public const int Token3637 = 3637;
		
		public const int Token3638 = 3638;
		
		public const int Token3639 = 3639;
		
		public const int Token3640 = 3640;
		
		public const int Token3641 = 3641;
		
		public const int Token3642 = 3642;
		
		public const int Token3643 = 3643;

		/// <summary>
		/// Schema holds 3644. It follows the one-letter name at 3354 because "r" sorts before "s",
		/// and it precedes set because "sc" sorts before "se".
		/// </summary>
		public const int Schema = 3644;
		
		public const int Token3645 = 3645;
		
		public const int Token3646 = 3646;
		
		public const int Token3647 = 3647;
		
		public const int Token3648 = 3648;
		
		public const int Token3649 = 3649;
		
		public const int Token3650 = 3650;
		
		public const int Token3651 = 3651;
		
		public const int Token3652 = 3652;
		
		public const int Token3653 = 3653;
		
		public const int Token3654 = 3654;
		
		public const int Token3655 = 3655;
		
		public const int Token3656 = 3656;
		
		public const int Token3657 = 3657;
		
		public const int Token3658 = 3658;
		
		public const int Token3659 = 3659;
		
		public const int Token3660 = 3660;
		
		public const int Token3661 = 3661;
		
		public const int Token3662 = 3662;
		
		public const int Token3663 = 3663;
		
		public const int Token3664 = 3664;
		
		public const int Token3665 = 3665;
		
		public const int Token3666 = 3666;
		
		public const int Token3667 = 3667;
		
		public const int Token3668 = 3668;
		
		public const int Token3669 = 3669;
		
		public const int Token3670 = 3670;
		
		public const int Token3671 = 3671;
		
		public const int Token3672 = 3672;
		
		public const int Token3673 = 3673;
		
		public const int Token3674 = 3674;
		
		public const int Token3675 = 3675;
		
		public const int Token3676 = 3676;
		
		public const int Token3677 = 3677;
		
		public const int Token3678 = 3678;
		
		public const int Token3679 = 3679;
		
		public const int Token3680 = 3680;
		
		public const int Token3681 = 3681;
		
		public const int Token3682 = 3682;
		
		public const int Token3683 = 3683;
		
		public const int Token3684 = 3684;
		
		public const int Token3685 = 3685;
		
		public const int Token3686 = 3686;
		
		public const int Token3687 = 3687;
		
		public const int Token3688 = 3688;
		
		public const int Token3689 = 3689;
		
		public const int Token3690 = 3690;
		
		public const int Token3691 = 3691;
		
		public const int Token3692 = 3692;
		
		public const int Token3693 = 3693;
		
		public const int Token3694 = 3694;
		
		public const int Token3695 = 3695;
		
		public const int Token3696 = 3696;
		
		public const int Token3697 = 3697;
		
		public const int Token3698 = 3698;
		
		public const int Token3699 = 3699;
		
		public const int Token3700 = 3700;
		
		public const int Token3701 = 3701;
		
		public const int Token3702 = 3702;
		
		public const int Token3703 = 3703;
		
		public const int Token3704 = 3704;
		
		public const int Token3705 = 3705;
		
		public const int Token3706 = 3706;
		
		public const int Token3707 = 3707;
		
		public const int Token3708 = 3708;
		
		public const int Token3709 = 3709;
		
		public const int Token3710 = 3710;
		
		public const int Token3711 = 3711;
		
		public const int Token3712 = 3712;
		
		public const int Token3713 = 3713;
		
		public const int Token3714 = 3714;
		
		public const int Token3715 = 3715;
		
		public const int Token3716 = 3716;
		
		public const int Token3717 = 3717;
		
		public const int Token3718 = 3718;
		
		public const int Token3719 = 3719;
		
		public const int Token3720 = 3720;
		
		public const int Token3721 = 3721;
		
		public const int Token3722 = 3722;
		
		public const int Token3723 = 3723;
		
		public const int Token3724 = 3724;
		
		public const int Token3725 = 3725;
		
		/// <summary>
		/// The @ is C#'s verbatim-identifier prefix and is not part of the name, so this member is
		/// called set. Since set is only a contextual keyword, the prefix is allowed but not
		/// required, and TokenCodes.set and TokenCodes.@set name the same constant, 3726.
		/// </summary>
		public const int @set = 3726;
		
		public const int Token3727 = 3727;
		
		public const int Token3728 = 3728;
		
		public const int Token3729 = 3729;
		
		public const int Token3730 = 3730;
		
		public const int Token3731 = 3731;
		
		public const int Token3732 = 3732;
		
		public const int Token3733 = 3733;
		
		public const int Token3734 = 3734;
		
		public const int Token3735 = 3735;
		
		public const int Token3736 = 3736;
		
		public const int Token3737 = 3737;
		
		public const int Token3738 = 3738;
		
		public const int Token3739 = 3739;
		
		public const int Token3740 = 3740;
		
		public const int Token3741 = 3741;
		
		public const int Token3742 = 3742;
		
		public const int Token3743 = 3743;
		
		public const int Token3744 = 3744;
		
		public const int Token3745 = 3745;
		
		public const int Token3746 = 3746;
		
		public const int Token3747 = 3747;
		
		public const int Token3748 = 3748;
		
		public const int Token3749 = 3749;
		
		public const int Token3750 = 3750;
		
		public const int Token3751 = 3751;
		
		public const int Token3752 = 3752;
		
		public const int Token3753 = 3753;
		
		public const int Token3754 = 3754;
		
		public const int Token3755 = 3755;
		
		public const int Token3756 = 3756;
		
		public const int Token3757 = 3757;
		
		public const int Token3758 = 3758;
		
		public const int Token3759 = 3759;
		
		public const int Token3760 = 3760;
		
		public const int Token3761 = 3761;
		
		public const int Token3762 = 3762;
		
		public const int Token3763 = 3763;
		
		public const int Token3764 = 3764;
		
		public const int Token3765 = 3765;
		
		public const int Token3766 = 3766;
		
		public const int Token3767 = 3767;
		
		public const int Token3768 = 3768;
		
		public const int Token3769 = 3769;
		
		public const int Token3770 = 3770;
		
		public const int Token3771 = 3771;
		
		public const int Token3772 = 3772;
		
		public const int Token3773 = 3773;
		
		public const int Token3774 = 3774;
		
		public const int Token3775 = 3775;
		
		public const int Token3776 = 3776;
		
		public const int Token3777 = 3777;
		
		public const int Token3778 = 3778;
		
		public const int Token3779 = 3779;
		
		public const int Token3780 = 3780;
		
		public const int Token3781 = 3781;
		
		public const int Token3782 = 3782;
		
		public const int Token3783 = 3783;
		
		public const int Token3784 = 3784;
		
		public const int Token3785 = 3785;
		
		public const int Token3786 = 3786;
		
		public const int Token3787 = 3787;
		
		public const int Token3788 = 3788;
		
		public const int Token3789 = 3789;
		
		public const int Token3790 = 3790;
		
		public const int Token3791 = 3791;
		
		public const int Token3792 = 3792;
		
		public const int Token3793 = 3793;
		
		public const int Token3794 = 3794;
		
		public const int Token3795 = 3795;
		
		public const int Token3796 = 3796;
		
		public const int Token3797 = 3797;
		
		public const int Token3798 = 3798;
		
		public const int Token3799 = 3799;
		
		public const int Token3800 = 3800;
		
		public const int Token3801 = 3801;
		
		public const int Token3802 = 3802;
		
		public const int Token3803 = 3803;
		
		public const int Token3804 = 3804;
		
		public const int Token3805 = 3805;
		
		public const int Token3806 = 3806;
		
		public const int Token3807 = 3807;
		
		public const int Token3808 = 3808;
		
		public const int Token3809 = 3809;
		
		public const int Token3810 = 3810;
		
		public const int Token3811 = 3811;
		
		public const int Token3812 = 3812;
		
		public const int Token3813 = 3813;
		
		public const int Token3814 = 3814;
		
		public const int Token3815 = 3815;
		
		public const int Token3816 = 3816;
		
		public const int Token3817 = 3817;
		
		public const int Token3818 = 3818;
		
		public const int Token3819 = 3819;
		
		public const int Token3820 = 3820;
		
		public const int Token3821 = 3821;
		
		public const int Token3822 = 3822;
		
		public const int Token3823 = 3823;
		
		public const int Token3824 = 3824;
		
		public const int Token3825 = 3825;
		
		public const int Token3826 = 3826;
		
		public const int Token3827 = 3827;
		
		public const int Token3828 = 3828;
		
		public const int Token3829 = 3829;
		
		public const int Token3830 = 3830;
		
		public const int Token3831 = 3831;
		
		public const int Token3832 = 3832;
		
		public const int Token3833 = 3833;
		
		public const int Token3834 = 3834;
		
		public const int Token3835 = 3835;
		
		public const int Token3836 = 3836;
		
		public const int Token3837 = 3837;
		
		public const int Token3838 = 3838;
		
		public const int Token3839 = 3839;
		
		public const int Token3840 = 3840;
		
		public const int Token3841 = 3841;
		
		public const int Token3842 = 3842;
		
		public const int Token3843 = 3843;
		
		public const int Token3844 = 3844;
		
		public const int Token3845 = 3845;
		
		public const int Token3846 = 3846;
		
		public const int Token3847 = 3847;
		
		public const int Token3848 = 3848;
		
		public const int Token3849 = 3849;
		
		public const int Token3850 = 3850;
		
		public const int Token3851 = 3851;
		
		public const int Token3852 = 3852;
		
		public const int Token3853 = 3853;
		
		public const int Token3854 = 3854;
		
		public const int Token3855 = 3855;
		
		public const int Token3856 = 3856;
		
		public const int Token3857 = 3857;
		
		public const int Token3858 = 3858;
		
		/// <summary>
		/// Token4820 is the highest number in the run, yet it is declared between Token3858 and
		/// Token3859. Declaration order does not affect values, so 3858 and 3859 remain
		/// consecutive. A scan that expects ascending declarations would miss this maximum.
		/// </summary>
		public const int Token4820 = 4820;
		
		public const int Token3859 = 3859;
		
		public const int Token3860 = 3860;
		
		public const int Token3861 = 3861;
		
		public const int Token3862 = 3862;
		
		public const int Token3863 = 3863;
		
		public const int Token3864 = 3864;
		
		public const int Token3865 = 3865;
		
		public const int Token3866 = 3866;
		
		public const int Token3867 = 3867;
		
		public const int Token3868 = 3868;
		
		public const int Token3869 = 3869;
		
		public const int Token3870 = 3870;
		
		public const int Token3871 = 3871;
		
		public const int Token3872 = 3872;
		
		public const int Token3873 = 3873;
		
		public const int Token3874 = 3874;
		
		public const int Token3875 = 3875;
		
		public const int Token3876 = 3876;
		
		public const int Token3877 = 3877;
		
		public const int Token3878 = 3878;
		
		public const int Token3879 = 3879;
		
		public const int Token3880 = 3880;
		
		public const int Token3881 = 3881;
		
		public const int Token3882 = 3882;
		
		public const int Token3883 = 3883;
		
		public const int Token3884 = 3884;
		
		public const int Token3885 = 3885;
		
		public const int Token3886 = 3886;
		
		public const int Token3887 = 3887;
		
		public const int Token3888 = 3888;
		
		public const int Token3889 = 3889;
		
		public const int Token3890 = 3890;
		
		public const int Token3891 = 3891;
		
		public const int Token3892 = 3892;
		
		public const int Token3893 = 3893;
		
		public const int Token3894 = 3894;
		
		public const int Token3895 = 3895;
		
		public const int Token3896 = 3896;
		
		public const int Token3897 = 3897;
		
		public const int Token3898 = 3898;
		
		public const int Token3899 = 3899;
		
		public const int Token3900 = 3900;
		
		public const int Token3901 = 3901;
		
		public const int Token3902 = 3902;
		
		public const int Token3903 = 3903;
		
		public const int Token3904 = 3904;
		
		public const int Token3905 = 3905;
		
		public const int Token3906 = 3906;
		
		public const int Token3907 = 3907;
		
		public const int Token3908 = 3908;
		
		public const int Token3909 = 3909;
		
		public const int Token3910 = 3910;
		
		public const int Token3911 = 3911;
		
		public const int Token3912 = 3912;
		
		public const int Token3913 = 3913;
		
		public const int Token3914 = 3914;
		
		public const int Token3915 = 3915;
		
		public const int Token3916 = 3916;
		
		public const int Token3917 = 3917;
		
		public const int Token3918 = 3918;
		
		public const int Token3919 = 3919;
		
		public const int Token3920 = 3920;
		
		public const int Token3921 = 3921;
		
		public const int Token3922 = 3922;
		
		public const int Token3923 = 3923;
		
		public const int Token3924 = 3924;
		
		public const int Token3925 = 3925;
		
		public const int Token3926 = 3926;
		
		public const int Token3927 = 3927;
		
		public const int Token3928 = 3928;
		
		public const int Token3929 = 3929;
		
		public const int Token3930 = 3930;
		
		public const int Token3931 = 3931;
		
		public const int Token3932 = 3932;
		
		public const int Token3933 = 3933;
		
		public const int Token3934 = 3934;
		
		public const int Token3935 = 3935;
		
		public const int Token3936 = 3936;
		
		public const int Token3937 = 3937;
		
		public const int Token3938 = 3938;
		
		public const int Token3939 = 3939;
		
		public const int Token3940 = 3940;
		
		public const int Token3941 = 3941;
		
		public const int Token3942 = 3942;
		
		public const int Token3943 = 3943;
		
		public const int Token3944 = 3944;
		
		public const int Token3945 = 3945;
		
		public const int Token3946 = 3946;
		
		public const int Token3947 = 3947;
		
		public const int Token3948 = 3948;
		
		public const int Token3949 = 3949;
		
		public const int Token3950 = 3950;
		
		public const int Token3951 = 3951;
		
		public const int Token3952 = 3952;
		
		public const int Token3953 = 3953;
		
		public const int Token3954 = 3954;
		
		public const int Token3955 = 3955;
		
		public const int Token3956 = 3956;
		
		public const int Token3957 = 3957;
		
		public const int Token3958 = 3958;
		
		public const int Token3959 = 3959;
		
		public const int Token3960 = 3960;
		
		public const int Token3961 = 3961;
		
		public const int Token3962 = 3962;
		
		public const int Token3963 = 3963;
		
		public const int Token3964 = 3964;
		
		public const int Token3965 = 3965;
		
		public const int Token3966 = 3966;
		
		public const int Token3967 = 3967;
		
		public const int Token3968 = 3968;
		
		public const int Token3969 = 3969;
		
		public const int Token3970 = 3970;
		
		public const int Token3971 = 3971;
		
		public const int Token3972 = 3972;
		
		public const int Token3973 = 3973;
		
		public const int Token3974 = 3974;
		
		public const int Token3975 = 3975;
		
		public const int Token3976 = 3976;
		
		public const int Token3977 = 3977;
		
		public const int Token3978 = 3978;
		
		public const int Token3979 = 3979;
		
		public const int Token3980 = 3980;
		
		public const int Token3981 = 3981;
		
		public const int Token3982 = 3982;
		
		public const int Token3983 = 3983;
		
		public const int Token3984 = 3984;
		
		public const int Token3985 = 3985;
		
		public const int Token3986 = 3986;
		
		public const int Token3987 = 3987;
		
		public const int Token3988 = 3988;
		
		public const int Token3989 = 3989;
		
		public const int Token3990 = 3990;
		
		public const int Token3991 = 3991;
		
		public const int Token3992 = 3992;
		
		public const int Token3993 = 3993;
		
		public const int Token3994 = 3994;
		
		public const int Token3995 = 3995;
		
		public const int Token3996 = 3996;
		
		public const int Token3997 = 3997;
		
		public const int Token3998 = 3998;
		
		public const int Token3999 = 3999;
		
		public const int Token4000 = 4000;
		
		public const int Token4001 = 4001;
		
		public const int Token4002 = 4002;
		
		public const int Token4003 = 4003;
		
		public const int Token4004 = 4004;
		
		public const int Token4005 = 4005;
		
		public const int Token4006 = 4006;
		
		public const int Token4007 = 4007;
		
		public const int Token4008 = 4008;
		
		public const int Token4009 = 4009;
		
		public const int Token4010 = 4010;
		
		public const int Token4011 = 4011;
		
		public const int Token4012 = 4012;
		
		public const int Token4013 = 4013;
		
		public const int Token4014 = 4014;
		
		public const int Token4015 = 4015;
		
		public const int Token4016 = 4016;
		
		public const int Token4017 = 4017;
		
		public const int Token4018 = 4018;
		
		public const int Token4019 = 4019;
		
		public const int Token4020 = 4020;
		
		public const int Token4021 = 4021;
		
		public const int Token4022 = 4022;
		
		public const int Token4023 = 4023;
		
		public const int Token4024 = 4024;
		
		public const int Token4025 = 4025;
		
		public const int Token4026 = 4026;
		
		public const int Token4027 = 4027;
		
		public const int Token4028 = 4028;
		
		public const int Token4029 = 4029;
		
		public const int Token4030 = 4030;
		
		public const int Token4031 = 4031;
		
		public const int Token4032 = 4032;
		
		public const int Token4033 = 4033;
		
		public const int Token4034 = 4034;
		
		public const int Token4035 = 4035;
		
		public const int Token4036 = 4036;
		
		public const int Token4037 = 4037;
		
		public const int Token4038 = 4038;
		
		public const int Token4039 = 4039;
		
		public const int Token4040 = 4040;
		
		public const int Token4041 = 4041;
		
		public const int Token4042 = 4042;
		
		public const int Token4043 = 4043;
		
		public const int Token4044 = 4044;
		
		public const int Token4045 = 4045;
		
		public const int Token4046 = 4046;
		
		public const int Token4047 = 4047;
		
		public const int Token4048 = 4048;
		
		public const int Token4049 = 4049;
		
		public const int Token4050 = 4050;
		
		public const int Token4051 = 4051;
		
		public const int Token4052 = 4052;
		
		public const int Token4053 = 4053;
		
		public const int Token4054 = 4054;
		
		public const int Token4055 = 4055;
		
		public const int Token4056 = 4056;
		
		public const int Token4057 = 4057;
		
		public const int Token4058 = 4058;
		
		public const int Token4059 = 4059;
		
		public const int Token4060 = 4060;
		
		public const int Token4061 = 4061;
		
		public const int Token4062 = 4062;
		
		public const int Token4063 = 4063;
		
		public const int Token4064 = 4064;
		
		public const int Token4065 = 4065;
		
		public const int Token4066 = 4066;
		
		public const int Token4067 = 4067;
		
		public const int Token4068 = 4068;
		
		public const int Token4069 = 4069;
		
		public const int Token4070 = 4070;
		
		public const int Token4071 = 4071;
		
		public const int Token4072 = 4072;
		
		public const int Token4073 = 4073;
		
		public const int Token4074 = 4074;
		
		public const int Token4075 = 4075;
		
		public const int Token4076 = 4076;
		
		public const int Token4077 = 4077;
		
		public const int Token4078 = 4078;
		
		public const int Token4079 = 4079;
		
		public const int Token4080 = 4080;
		
		public const int Token4081 = 4081;
		
		public const int Token4082 = 4082;
		
		public const int Token4083 = 4083;
		
		public const int Token4084 = 4084;
		
		public const int Token4085 = 4085;
		
		public const int Token4086 = 4086;
		
		public const int Token4087 = 4087;
		
		public const int Token4088 = 4088;
		
		public const int Token4089 = 4089;
		
		public const int Token4090 = 4090;
		
		public const int Token4091 = 4091;
		
		public const int Token4092 = 4092;
		
		public const int Token4093 = 4093;
		
		public const int Token4094 = 4094;
		
		public const int Token4095 = 4095;
		
		public const int Token4096 = 4096;
		
		public const int Token4097 = 4097;
		
		public const int Token4098 = 4098;
		
		public const int Token4099 = 4099;
		
		public const int Token4100 = 4100;
		
		public const int Token4101 = 4101;
		
		public const int Token4102 = 4102;
		
		public const int Token4103 = 4103;
		
		public const int Token4104 = 4104;
		
		public const int Token4105 = 4105;
		
		public const int Token4106 = 4106;
		
		public const int Token4107 = 4107;
		
		public const int Token4108 = 4108;
		
		public const int Token4109 = 4109;
		
		public const int Token4110 = 4110;
		
		public const int Token4111 = 4111;
		
		public const int Token4112 = 4112;
		
		public const int Token4113 = 4113;
		
		public const int Token4114 = 4114;
		
		public const int Token4115 = 4115;
		
		public const int Token4116 = 4116;
		
		public const int Token4117 = 4117;
		
		public const int Token4118 = 4118;
		
		public const int Token4119 = 4119;
		
		public const int Token4120 = 4120;
		
		public const int Token4121 = 4121;
		
		public const int Token4122 = 4122;
		
		public const int Token4123 = 4123;
		
		public const int Token4124 = 4124;
		
		public const int Token4125 = 4125;
		
		public const int Token4126 = 4126;
		
		public const int Token4127 = 4127;
		
		public const int Token4128 = 4128;
		
		public const int Token4129 = 4129;
		
		public const int Token4130 = 4130;
		
		public const int Token4131 = 4131;
		
		public const int Token4132 = 4132;
		
		public const int Token4133 = 4133;
		
		public const int Token4134 = 4134;
		
		public const int Token4135 = 4135;
		
		public const int Token4136 = 4136;
		
		public const int Token4137 = 4137;
		
		public const int Token4138 = 4138;
		
		public const int Token4139 = 4139;
		
		public const int Token4140 = 4140;
		
		public const int Token4141 = 4141;
		
		public const int Token4142 = 4142;
		
		public const int Token4143 = 4143;
		
		public const int Token4144 = 4144;
		
		public const int Token4145 = 4145;
		
		public const int Token4146 = 4146;
		
		public const int Token4147 = 4147;
		
		public const int Token4148 = 4148;
		
		public const int Token4149 = 4149;
		
		public const int Token4150 = 4150;
		
		public const int Token4151 = 4151;
		
		public const int Token4152 = 4152;
		
		public const int Token4153 = 4153;
		
		public const int Token4154 = 4154;
		
		public const int Token4155 = 4155;
		
		public const int Token4156 = 4156;
		
		public const int Token4157 = 4157;
		
		public const int Token4158 = 4158;
		
		public const int Token4159 = 4159;
		
		public const int Token4160 = 4160;
		
		public const int Token4161 = 4161;
		
		public const int Token4162 = 4162;
		
		public const int Token4163 = 4163;
		
		public const int Token4164 = 4164;
		
		public const int Token4165 = 4165;
		
		public const int Token4166 = 4166;
		
		public const int Token4167 = 4167;
		
		public const int Token4168 = 4168;
		
		public const int Token4169 = 4169;
		
		public const int Token4170 = 4170;
		
		public const int Token4171 = 4171;
		
		public const int Token4172 = 4172;
		
		public const int Token4173 = 4173;
		
		public const int Token4174 = 4174;
		
		public const int Token4175 = 4175;
		
		public const int Token4176 = 4176;
		
		public const int Token4177 = 4177;
		
		public const int Token4178 = 4178;
		
		public const int Token4179 = 4179;
		
		public const int Token4180 = 4180;
		
		public const int Token4181 = 4181;
		
		public const int Token4182 = 4182;
		
		public const int Token4183 = 4183;
		
		public const int Token4184 = 4184;
		
		public const int Token4185 = 4185;
		
		public const int Token4186 = 4186;
		
		public const int Token4187 = 4187;
		
		public const int Token4188 = 4188;
		
		public const int Token4189 = 4189;
		
		public const int Token4190 = 4190;
		
		public const int Token4191 = 4191;
		
		public const int Token4192 = 4192;
		
		public const int Token4193 = 4193;
		
		public const int Token4194 = 4194;
		
		public const int Token4195 = 4195;
		
		public const int Token4196 = 4196;
		
		public const int Token4197 = 4197;
		
		public const int Token4198 = 4198;
		
		public const int Token4199 = 4199;
		
		public const int Token4200 = 4200;
		
		public const int Token4201 = 4201;
		
		public const int Token4202 = 4202;
		
		public const int Token4203 = 4203;
		
		public const int Token4204 = 4204;
		
		public const int Token4205 = 4205;
		
		public const int Token4206 = 4206;
		
		public const int Token4207 = 4207;
		
		public const int Token4208 = 4208;
		
		public const int Token4209 = 4209;
		
		public const int Token4210 = 4210;
		
		public const int Token4211 = 4211;
		
		public const int Token4212 = 4212;
		
		public const int Token4213 = 4213;
		
		public const int Token4214 = 4214;
		
		public const int Token4215 = 4215;
		
		public const int Token4216 = 4216;
		
		public const int Token4217 = 4217;
		
		public const int Token4218 = 4218;
		
		public const int Token4219 = 4219;
		
		public const int Token4220 = 4220;
		
		public const int Token4221 = 4221;
		
		public const int Token4222 = 4222;
		
		public const int Token4223 = 4223;
		
		public const int Token4224 = 4224;
		
		public const int Token4225 = 4225;
		
		public const int Token4226 = 4226;
		
		public const int Token4227 = 4227;
		
		public const int Token4228 = 4228;
		
		public const int Token4229 = 4229;
		
		public const int Token4230 = 4230;
		
		public const int Token4231 = 4231;
		
		public const int Token4232 = 4232;
		
		public const int Token4233 = 4233;
		
		public const int Token4234 = 4234;
		
		public const int Token4235 = 4235;
		
		public const int Token4236 = 4236;
		
		public const int Token4237 = 4237;
		
		public const int Token4238 = 4238;
		
		public const int Token4239 = 4239;
		
		public const int Token4240 = 4240;
		
		public const int Token4241 = 4241;
		
		public const int Token4242 = 4242;
		
		public const int Token4243 = 4243;
		
		public const int Token4244 = 4244;
		
		public const int Token4245 = 4245;
		
		public const int Token4246 = 4246;

		/// <summary>
		/// Tag holds 4247 and is the first word-named code beginning with t. It sorts before Title
		/// because "ta" precedes "ti".
		/// </summary>
		public const int Tag = 4247;
		
		public const int Token4248 = 4248;
		
		public const int Token4249 = 4249;
		
		public const int Token4250 = 4250;
		
		public const int Token4251 = 4251;
		
		public const int Token4252 = 4252;
		
		public const int Token4253 = 4253;
		
		public const int Token4254 = 4254;
		
		public const int Token4255 = 4255;
		
		public const int Token4256 = 4256;
		
		public const int Token4257 = 4257;
		
		public const int Token4258 = 4258;
		
		public const int Token4259 = 4259;
		
		public const int Token4260 = 4260;
		
		public const int Token4261 = 4261;
		
		public const int Token4262 = 4262;
		
		public const int Token4263 = 4263;
		
		public const int Token4264 = 4264;
		
		public const int Token4265 = 4265;
		
		public const int Token4266 = 4266;
		
		public const int Token4267 = 4267;
		
		public const int Token4268 = 4268;
		
		public const int Token4269 = 4269;
		
		public const int Token4270 = 4270;
		
		public const int Token4271 = 4271;
		
		public const int Token4272 = 4272;
		
		public const int Token4273 = 4273;
		
		public const int Token4274 = 4274;
		
		public const int Token4275 = 4275;
		
		public const int Token4276 = 4276;
		
		public const int Token4277 = 4277;
		
		public const int Token4278 = 4278;
		
		public const int Token4279 = 4279;
		
		public const int Token4280 = 4280;
		
		public const int Token4281 = 4281;
		
		public const int Token4282 = 4282;
		
		public const int Token4283 = 4283;
		
		public const int Token4284 = 4284;
		
		public const int Token4285 = 4285;
		
		public const int Token4286 = 4286;
		
		public const int Token4287 = 4287;
		
		public const int Token4288 = 4288;
		
		public const int Token4289 = 4289;
		
		public const int Token4290 = 4290;
		
		public const int Token4291 = 4291;
		
		public const int Token4292 = 4292;
		
		public const int Token4293 = 4293;
		
		public const int Token4294 = 4294;
		
		public const int Token4295 = 4295;
		
		public const int Token4296 = 4296;
		
		public const int Token4297 = 4297;
		
		public const int Token4298 = 4298;
		
		public const int Token4299 = 4299;
		
		public const int Token4300 = 4300;
		
		public const int Token4301 = 4301;
		
		public const int Token4302 = 4302;
		
		public const int Token4303 = 4303;
		
		public const int Token4304 = 4304;
		
		public const int Token4305 = 4305;
		
		public const int Token4306 = 4306;
		
		public const int Token4307 = 4307;
		
		public const int Token4308 = 4308;
		
		public const int Token4309 = 4309;
		
		public const int Token4310 = 4310;
		
		public const int Token4311 = 4311;
		
		public const int Token4312 = 4312;
		
		public const int Token4313 = 4313;
		
		public const int Token4314 = 4314;
		
		public const int Token4315 = 4315;
		
		public const int Token4316 = 4316;
		
		public const int Token4317 = 4317;
		
		public const int Token4318 = 4318;
		
		public const int Token4319 = 4319;
		
		public const int Token4320 = 4320;
		
		public const int Token4321 = 4321;
		
		public const int Token4322 = 4322;
		
		public const int Token4323 = 4323;
		
		public const int Token4324 = 4324;
		
		public const int Token4325 = 4325;
		
		public const int Token4326 = 4326;
		
		public const int Token4327 = 4327;
		
		public const int Token4328 = 4328;
		
		public const int Token4329 = 4329;
		
		public const int Token4330 = 4330;
		
		public const int Token4331 = 4331;
		
		public const int Token4332 = 4332;
		
		public const int Token4333 = 4333;
		
		public const int Token4334 = 4334;
		
		public const int Token4335 = 4335;
		
		public const int Token4336 = 4336;
		
		public const int Token4337 = 4337;
		
		public const int Token4338 = 4338;
		
		public const int Token4339 = 4339;
		
		public const int Token4340 = 4340;
		
		public const int Token4341 = 4341;
		
		public const int Token4342 = 4342;
		
		public const int Token4343 = 4343;
		
		public const int Token4344 = 4344;
		
		public const int Token4345 = 4345;
		
		public const int Token4346 = 4346;
		
		public const int Token4347 = 4347;
		
		public const int Token4348 = 4348;
		
		public const int Token4349 = 4349;
		
		public const int Token4350 = 4350;
		
		public const int Token4351 = 4351;
		
		public const int Token4352 = 4352;
		
		public const int Token4353 = 4353;
		
		public const int Token4354 = 4354;
		
		public const int Token4355 = 4355;
		
		public const int Token4356 = 4356;
		
		public const int Token4357 = 4357;
		
		public const int Token4358 = 4358;
		
		public const int Token4359 = 4359;
		
		public const int Token4360 = 4360;
		
		public const int Token4361 = 4361;
		
		public const int Token4362 = 4362;
		
		public const int Token4363 = 4363;
		
		public const int Token4364 = 4364;
		
		public const int Token4365 = 4365;
		
		public const int Token4366 = 4366;
		
		public const int Token4367 = 4367;
		
		public const int Token4368 = 4368;
		
		public const int Token4369 = 4369;
		
		public const int Token4370 = 4370;
		
		public const int Token4371 = 4371;
		
		public const int Token4372 = 4372;
		
		public const int Token4373 = 4373;
		
		public const int Token4374 = 4374;
		
		public const int Token4375 = 4375;
		
		public const int Token4376 = 4376;
		
		public const int Token4377 = 4377;
		
		public const int Token4378 = 4378;
		
		public const int Token4379 = 4379;
		
		public const int Token4380 = 4380;
		
		public const int Token4381 = 4381;
		
		public const int Token4382 = 4382;
		
		public const int Token4383 = 4383;
		
		public const int Token4384 = 4384;
		
		public const int Token4385 = 4385;
		
		public const int Token4386 = 4386;
		
		public const int Token4387 = 4387;
		
		public const int Token4388 = 4388;

		/// <summary>
		/// Title holds 4389. It is followed by Type at 4473, because "ti" sorts before "ty".
		/// </summary>
		public const int Title = 4389;
		
		public const int Token4390 = 4390;
		
		public const int Token4391 = 4391;
		
		public const int Token4392 = 4392;
		
		public const int Token4393 = 4393;
		
		public const int Token4394 = 4394;
		
		public const int Token4395 = 4395;
		
		public const int Token4396 = 4396;
		
		public const int Token4397 = 4397;
		
		public const int Token4398 = 4398;
		
		public const int Token4399 = 4399;
		
		public const int Token4400 = 4400;
		
		public const int Token4401 = 4401;
		
		public const int Token4402 = 4402;
		
		public const int Token4403 = 4403;
		
		public const int Token4404 = 4404;
		
		public const int Token4405 = 4405;
		
		public const int Token4406 = 4406;
		
		public const int Token4407 = 4407;
		
		public const int Token4408 = 4408;
		
		public const int Token4409 = 4409;
		
		public const int Token4410 = 4410;
		
		public const int Token4411 = 4411;
		
		public const int Token4412 = 4412;
		
		public const int Token4413 = 4413;
		
		public const int Token4414 = 4414;
		
		public const int Token4415 = 4415;
		
		public const int Token4416 = 4416;
		
		public const int Token4417 = 4417;
		
		public const int Token4418 = 4418;
		
		public const int Token4419 = 4419;
		
		public const int Token4420 = 4420;
		
		public const int Token4421 = 4421;
		
		public const int Token4422 = 4422;
		
		public const int Token4423 = 4423;
		
		public const int Token4424 = 4424;
		
		public const int Token4425 = 4425;
		
		public const int Token4426 = 4426;
		
		public const int Token4427 = 4427;
		
		public const int Token4428 = 4428;
		
		public const int Token4429 = 4429;
		
		public const int Token4430 = 4430;
		
		public const int Token4431 = 4431;
		
		public const int Token4432 = 4432;
		
		public const int Token4433 = 4433;
		
		public const int Token4434 = 4434;
		
		public const int Token4435 = 4435;
		
		public const int Token4436 = 4436;
		
		public const int Token4437 = 4437;
		
		public const int Token4438 = 4438;
		
		public const int Token4439 = 4439;
		
		public const int Token4440 = 4440;
		
		public const int Token4441 = 4441;
		
		public const int Token4442 = 4442;
		
		public const int Token4443 = 4443;
		
		public const int Token4444 = 4444;
		
		public const int Token4445 = 4445;
		
		public const int Token4446 = 4446;
		
		public const int Token4447 = 4447;
		
		public const int Token4448 = 4448;
		
		public const int Token4449 = 4449;
		
		public const int Token4450 = 4450;
		
		public const int Token4451 = 4451;
		
		public const int Token4452 = 4452;
		
		public const int Token4453 = 4453;
		
		public const int Token4454 = 4454;
		
		public const int Token4455 = 4455;
		
		public const int Token4456 = 4456;
		
		public const int Token4457 = 4457;
		
		public const int Token4458 = 4458;
		
		public const int Token4459 = 4459;
		
		public const int Token4460 = 4460;
		
		public const int Token4461 = 4461;
		
		public const int Token4462 = 4462;
		
		public const int Token4463 = 4463;
		
		public const int Token4464 = 4464;
		
		public const int Token4465 = 4465;
		
		public const int Token4466 = 4466;
		
		public const int Token4467 = 4467;
		
		public const int Token4468 = 4468;
		
		public const int Token4469 = 4469;
		
		public const int Token4470 = 4470;
		
		public const int Token4471 = 4471;
		
		public const int Token4472 = 4472;

		/// <summary>
		/// Type holds 4473. Inside this class the simple name Type resolves to this constant ahead
		/// of System.Type. It is a prefix of Types, so it sorts first, and Token4474 and Token4475
		/// lie between the two.
		/// </summary>
		public const int Type = 4473;
		
		public const int Token4474 = 4474;
		
		public const int Token4475 = 4475;

		/// <summary>
		/// Types holds 4476, three above Type. The following run of TokenNNNN values reaches URI at
		/// 4537.
		/// </summary>
		public const int Types = 4476;
		
		public const int Token4477 = 4477;
		
		public const int Token4478 = 4478;
		
		public const int Token4479 = 4479;
		
		public const int Token4480 = 4480;
		
		public const int Token4481 = 4481;
		
		public const int Token4482 = 4482;
		
		public const int Token4483 = 4483;
		
		public const int Token4484 = 4484;
		
		public const int Token4485 = 4485;
		
		public const int Token4486 = 4486;
		
		public const int Token4487 = 4487;
		
		public const int Token4488 = 4488;
		
		public const int Token4489 = 4489;
		
		public const int Token4490 = 4490;
		
		public const int Token4491 = 4491;
		
		public const int Token4492 = 4492;
		
		public const int Token4493 = 4493;
		
		public const int Token4494 = 4494;
		
		public const int Token4495 = 4495;
		
		public const int Token4496 = 4496;
		
		public const int Token4497 = 4497;
		
		public const int Token4498 = 4498;
		
		public const int Token4499 = 4499;
		
		public const int Token4500 = 4500;
		
		public const int Token4501 = 4501;
		
		public const int Token4502 = 4502;
		
		public const int Token4503 = 4503;
		
		public const int Token4504 = 4504;
		
		public const int Token4505 = 4505;
		
		public const int Token4506 = 4506;
		
		public const int Token4507 = 4507;
		
		public const int Token4508 = 4508;
		
		public const int Token4509 = 4509;
		
		public const int Token4510 = 4510;
		
		public const int Token4511 = 4511;
		
		public const int Token4512 = 4512;
		
		public const int Token4513 = 4513;
		
		public const int Token4514 = 4514;
		
		public const int Token4515 = 4515;
		
		public const int Token4516 = 4516;
		
		public const int Token4517 = 4517;
		
		public const int Token4518 = 4518;
		
		public const int Token4519 = 4519;
		
		public const int Token4520 = 4520;
		
		public const int Token4521 = 4521;
		
		public const int Token4522 = 4522;
		
		public const int Token4523 = 4523;
		
		public const int Token4524 = 4524;
		
		public const int Token4525 = 4525;
		
		public const int Token4526 = 4526;
		
		public const int Token4527 = 4527;
		
		public const int Token4528 = 4528;
		
		public const int Token4529 = 4529;
		
		public const int Token4530 = 4530;
		
		public const int Token4531 = 4531;
		
		public const int Token4532 = 4532;
		
		public const int Token4533 = 4533;
		
		public const int Token4534 = 4534;
		
		public const int Token4535 = 4535;
		
		public const int Token4536 = 4536;

		/// <summary>
		/// URI holds 4537 and is the only word-named code beginning with u. It lies between Types
		/// at 4476 and value at 4593.
		/// </summary>
		public const int URI = 4537;
		
		public const int Token4538 = 4538;
		
		public const int Token4539 = 4539;
		
		public const int Token4540 = 4540;
		
		public const int Token4541 = 4541;
		
		public const int Token4542 = 4542;
		
		public const int Token4543 = 4543;
		
		public const int Token4544 = 4544;
		
		public const int Token4545 = 4545;
		
		public const int Token4546 = 4546;
		
		public const int Token4547 = 4547;
		
		public const int Token4548 = 4548;
		
		public const int Token4549 = 4549;
		
		public const int Token4550 = 4550;
		
		public const int Token4551 = 4551;
		
		public const int Token4552 = 4552;
		
		public const int Token4553 = 4553;
		
		public const int Token4554 = 4554;
		
		public const int Token4555 = 4555;
		
		public const int Token4556 = 4556;
		
		public const int Token4557 = 4557;
		
		public const int Token4558 = 4558;
		
		public const int Token4559 = 4559;
		
		public const int Token4560 = 4560;
		
		public const int Token4561 = 4561;
		
		public const int Token4562 = 4562;
		
		public const int Token4563 = 4563;
		
		public const int Token4564 = 4564;
		
		public const int Token4565 = 4565;
		
		public const int Token4566 = 4566;
		
		public const int Token4567 = 4567;
		
		public const int Token4568 = 4568;
		
		public const int Token4569 = 4569;
		
		public const int Token4570 = 4570;
		
		public const int Token4571 = 4571;
		
		public const int Token4572 = 4572;
		
		public const int Token4573 = 4573;
		
		public const int Token4574 = 4574;
		
		public const int Token4575 = 4575;
		
		public const int Token4576 = 4576;
		
		public const int Token4577 = 4577;
		
		public const int Token4578 = 4578;
		
		public const int Token4579 = 4579;
		
		public const int Token4580 = 4580;
		
		public const int Token4581 = 4581;
		
		public const int Token4582 = 4582;
		
		public const int Token4583 = 4583;
		
		public const int Token4584 = 4584;
		
		public const int Token4585 = 4585;
		
		public const int Token4586 = 4586;
		
		public const int Token4587 = 4587;
		
		public const int Token4588 = 4588;
		
		public const int Token4589 = 4589;
		
		public const int Token4590 = 4590;
		
		public const int Token4591 = 4591;
		
		public const int Token4592 = 4592;

		/// <summary>
		/// value is a contextual keyword only inside property and indexer accessors, so it is an
		/// ordinary identifier for a field here. It is a distinct member from Value because of
		/// case, and as the lowercase twin it holds the lower number, 4593.
		/// </summary>
		public const int value = 4593;

		/// <summary>
		/// Value holds 4594, one above its lowercase twin. Both sort before var at 4615 because
		/// "val" comes before "var".
		/// </summary>
		public const int Value = 4594;
		
		public const int Token4595 = 4595;
		
		public const int Token4596 = 4596;
		
		public const int Token4597 = 4597;
		
		public const int Token4598 = 4598;
		
		public const int Token4599 = 4599;
		
		public const int Token4600 = 4600;
		
		public const int Token4601 = 4601;
		
		public const int Token4602 = 4602;
		
		public const int Token4603 = 4603;
		
		public const int Token4604 = 4604;
		
		public const int Token4605 = 4605;
		
		public const int Token4606 = 4606;
		
		public const int Token4607 = 4607;
		
		public const int Token4608 = 4608;
		
		public const int Token4609 = 4609;
		
		public const int Token4610 = 4610;
		
		public const int Token4611 = 4611;
		
		public const int Token4612 = 4612;
		
		public const int Token4613 = 4613;
		
		public const int Token4614 = 4614;
		
		/// <summary>
		/// The @ is the verbatim-identifier prefix, so this member is named var. Since var is only
		/// a contextual keyword, TokenCodes.var and TokenCodes.@var refer to the same constant,
		/// 4615.
		/// </summary>
		public const int @var = 4615;
		
		public const int Token4616 = 4616;

		/// <summary>
		/// Version holds 4617. Within this class the simple name finds this constant before
		/// System.Version. It sorts after var because "va" precedes "ve".
		/// </summary>
		public const int Version = 4617;
		
		public const int Token4618 = 4618;
		
		public const int Token4619 = 4619;
		
		public const int Token4620 = 4620;
		
		public const int Token4621 = 4621;
		
		public const int Token4622 = 4622;
		
		public const int Token4623 = 4623;
		
		public const int Token4624 = 4624;
		
		public const int Token4625 = 4625;
		
		public const int Token4626 = 4626;
		
		public const int Token4627 = 4627;
		
		public const int Token4628 = 4628;
		
		public const int Token4629 = 4629;
		
		public const int Token4630 = 4630;
		
		public const int Token4631 = 4631;
		
		public const int Token4632 = 4632;
		
		public const int Token4633 = 4633;
		
		public const int Token4634 = 4634;
		
		public const int Token4635 = 4635;
		
		public const int Token4636 = 4636;
		
		public const int Token4637 = 4637;
		
		public const int Token4638 = 4638;
		
		public const int Token4639 = 4639;
		
		public const int Token4640 = 4640;
		
		public const int Token4641 = 4641;
		
		public const int Token4642 = 4642;
		
		public const int Token4643 = 4643;
		
		public const int Token4644 = 4644;
		
		public const int Token4645 = 4645;
		
		public const int Token4646 = 4646;
		
		public const int Token4647 = 4647;
		
		public const int Token4648 = 4648;
		
		public const int Token4649 = 4649;
		
		public const int Token4650 = 4650;

		/// <summary>
		/// Visible holds 4651, after Version because "ve" sorts before "vi". Token4652 through
		/// Token4788 follow it.
		/// </summary>
		public const int Visible = 4651;
		
		public const int Token4652 = 4652;
		
		public const int Token4653 = 4653;
		
		public const int Token4654 = 4654;
		
		public const int Token4655 = 4655;
		
		public const int Token4656 = 4656;
		
		public const int Token4657 = 4657;
		
		public const int Token4658 = 4658;
		
		public const int Token4659 = 4659;
		
		public const int Token4660 = 4660;
		
		public const int Token4661 = 4661;
		
		public const int Token4662 = 4662;
		
		public const int Token4663 = 4663;
		
		public const int Token4664 = 4664;
		
		public const int Token4665 = 4665;
		
		public const int Token4666 = 4666;
		
		public const int Token4667 = 4667;
		
		public const int Token4668 = 4668;
		
		public const int Token4669 = 4669;
		
		public const int Token4670 = 4670;
		
		public const int Token4671 = 4671;
		
		public const int Token4672 = 4672;
		
		public const int Token4673 = 4673;
		
		public const int Token4674 = 4674;
		
		public const int Token4675 = 4675;
		
		public const int Token4676 = 4676;
		
		public const int Token4677 = 4677;
		
		public const int Token4678 = 4678;
		
		public const int Token4679 = 4679;
		
		public const int Token4680 = 4680;
		
		public const int Token4681 = 4681;
		
		public const int Token4682 = 4682;
		
		public const int Token4683 = 4683;
		
		public const int Token4684 = 4684;
		
		public const int Token4685 = 4685;
		
		public const int Token4686 = 4686;
		
		public const int Token4687 = 4687;
		
		public const int Token4688 = 4688;
		
		public const int Token4689 = 4689;
		
		public const int Token4690 = 4690;
		
		public const int Token4691 = 4691;
		
		public const int Token4692 = 4692;
		
		public const int Token4693 = 4693;
		
		public const int Token4694 = 4694;
		
		public const int Token4695 = 4695;
		
		public const int Token4696 = 4696;
		
		public const int Token4697 = 4697;
		
		public const int Token4698 = 4698;
		
		public const int Token4699 = 4699;
		
		public const int Token4700 = 4700;
		
		public const int Token4701 = 4701;
		
		public const int Token4702 = 4702;
		
		public const int Token4703 = 4703;
		
		public const int Token4704 = 4704;
		
		public const int Token4705 = 4705;
		
		public const int Token4706 = 4706;
		
		public const int Token4707 = 4707;
		
		public const int Token4708 = 4708;
		
		public const int Token4709 = 4709;
		
		public const int Token4710 = 4710;
		
		public const int Token4711 = 4711;
		
		public const int Token4712 = 4712;
		
		public const int Token4713 = 4713;
		
		public const int Token4714 = 4714;
		
		public const int Token4715 = 4715;
		
		public const int Token4716 = 4716;
		
		public const int Token4717 = 4717;
		
		public const int Token4718 = 4718;
		
		public const int Token4719 = 4719;
		
		public const int Token4720 = 4720;
		
		public const int Token4721 = 4721;
		
		public const int Token4722 = 4722;
		
		public const int Token4723 = 4723;
		
		public const int Token4724 = 4724;
		
		public const int Token4725 = 4725;
		
		public const int Token4726 = 4726;
		
		public const int Token4727 = 4727;
		
		public const int Token4728 = 4728;
		
		public const int Token4729 = 4729;
		
		public const int Token4730 = 4730;
		
		public const int Token4731 = 4731;
		
		public const int Token4732 = 4732;
		
		public const int Token4733 = 4733;
		
		public const int Token4734 = 4734;
		
		public const int Token4735 = 4735;
		
		public const int Token4736 = 4736;
		
		public const int Token4737 = 4737;
		
		public const int Token4738 = 4738;
		
		public const int Token4739 = 4739;
		
		public const int Token4740 = 4740;
		
		public const int Token4741 = 4741;
		
		public const int Token4742 = 4742;
		
		public const int Token4743 = 4743;
		
		public const int Token4744 = 4744;
		
		public const int Token4745 = 4745;
		
		public const int Token4746 = 4746;
		
		public const int Token4747 = 4747;
		
		public const int Token4748 = 4748;
		
		public const int Token4749 = 4749;
		
		public const int Token4750 = 4750;
		
		public const int Token4751 = 4751;
		
		public const int Token4752 = 4752;
		
		public const int Token4753 = 4753;
		
		public const int Token4754 = 4754;
		
		public const int Token4755 = 4755;
		
		public const int Token4756 = 4756;
		
		public const int Token4757 = 4757;
		
		public const int Token4758 = 4758;
		
		public const int Token4759 = 4759;
		
		public const int Token4760 = 4760;
		
		public const int Token4761 = 4761;
		
		public const int Token4762 = 4762;
		
		public const int Token4763 = 4763;
		
		public const int Token4764 = 4764;
		
		public const int Token4765 = 4765;
		
		public const int Token4766 = 4766;
		
		public const int Token4767 = 4767;
		
		public const int Token4768 = 4768;
		
		public const int Token4769 = 4769;
		
		public const int Token4770 = 4770;
		
		public const int Token4771 = 4771;
		
		public const int Token4772 = 4772;
		
		public const int Token4773 = 4773;
		
		public const int Token4774 = 4774;
		
		public const int Token4775 = 4775;
		
		public const int Token4776 = 4776;
		
		public const int Token4777 = 4777;
		
		public const int Token4778 = 4778;
		
		public const int Token4779 = 4779;
		
		public const int Token4780 = 4780;
		
		public const int Token4781 = 4781;
		
		public const int Token4782 = 4782;
		
		public const int Token4783 = 4783;
		
		public const int Token4784 = 4784;
		
		public const int Token4785 = 4785;
		
		public const int Token4786 = 4786;
		
		public const int Token4787 = 4787;
		
		public const int Token4788 = 4788;

		/// <summary>
		/// Year holds 4789 and is the last word-named code in the run. After it, only TokenNNNN
		/// names appear, though not all in numeric order.
		/// </summary>
		public const int Year = 4789;
		
		public const int Token4790 = 4790;
		
		public const int Token4791 = 4791;
		
		public const int Token4792 = 4792;
		
		public const int Token4793 = 4793;
		
		public const int Token4794 = 4794;
		
		public const int Token4795 = 4795;
		
		public const int Token4796 = 4796;
		
		public const int Token4797 = 4797;
		
		public const int Token4798 = 4798;
		
		public const int Token4799 = 4799;
		
		public const int Token4800 = 4800;

		/// <summary>
		/// Token4818 and the next constant are declared above Token4801 and in falling order. Their
		/// values still sit just above Token4816, so every number from 4801 to 4818 is present
		/// despite the order here.
		/// </summary>
		public const int Token4818 = 4818;

		/// <summary>
		/// Token4817 holds 4817. It is declared after Token4818 and before Token4801, which does
		/// not affect any value.
		/// </summary>
		public const int Token4817 = 4817;
		
		public const int Token4801 = 4801;
		
		public const int Token4802 = 4802;
		
		public const int Token4803 = 4803;
		
		public const int Token4804 = 4804;
		
		public const int Token4805 = 4805;
		
		public const int Token4806 = 4806;
		
		public const int Token4807 = 4807;
		
		public const int Token4808 = 4808;
		
		public const int Token4809 = 4809;
		
		public const int Token4810 = 4810;
		
		public const int Token4811 = 4811;
		
		public const int Token4812 = 4812;
		
		public const int Token4813 = 4813;
		
		public const int Token4814 = 4814;
		
		public const int Token4815 = 4815;
		
		/// <summary>
		/// Token4816 is the last TokenNNNN declared, but it is not the largest value. Values 4817
		/// to 4820 are declared elsewhere in the class.
		/// </summary>
		public const int Token4816 = 4816;
		
		/// <summary>
		/// Kind01 is 1 × 2^24 = 16777216 = 0x01000000, with only bit 24 set and all lower 24 bits
		/// clear. If a kind and a token code are added or ORed, both can be recovered. For example,
		/// 50331648 + 141 = 50331789; shifting that right by 24 gives 3, and masking it with
		/// 0xFFFFFF gives 141.
		/// </summary>
		public const int Kind01 = 16777216;
		
		/// <summary>
		/// Kind02 is 2 × 16777216 = 33554432 = 0x02000000, with only bit 25 set. Each later KindNN
		/// equals NN × 16777216, so consecutive kinds always differ by exactly 16777216.
		/// </summary>
		public const int Kind02 = 33554432;
		
		/// <summary>
		/// Kind03 is 0x03000000, with bits 24 and 25 both set, so it equals Kind01 | Kind02.
		/// Because of this, the kinds are not independent bit flags: ORing two kinds can produce a
		/// third instead of a combination that can be taken apart.
		/// </summary>
		public const int Kind03 = 50331648;
		
		/// <summary>
		/// Kind04 is 4 × 16777216 = 67108864 = 0x04000000, the power of two 2^26, with only bit 26
		/// set.
		/// </summary>
		public const int Kind04 = 67108864;
		
		/// <summary>
		/// Kind05 is 83886080 = 0x05000000, which equals Kind04 | Kind01. To test for a kind,
		/// compare the full high byte, e.g. (x &gt;&gt; 24) == 5, rather than testing single bits.
		/// </summary>
		public const int Kind05 = 83886080;
		
		public const int Kind06 = 100663296;
		
		public const int Kind07 = 117440512;
		
		/// <summary>
		/// Kind08 is 134217728 = 0x08000000 = 2^27, with only bit 27 set.
		/// </summary>
		public const int Kind08 = 134217728;
		
		public const int Kind09 = 150994944;
		
		public const int Kind10 = 167772160;
		
		public const int Kind11 = 184549376;
		
		public const int Kind12 = 201326592;
		
		/// <summary>
		/// Kind13 is 13 × 16777216 = 218103808 = 0x0D000000. Shifting it right by 24 gives back 13.
		/// </summary>
		public const int Kind13 = 218103808;
		
		public const int Kind14 = 234881024;
		
		public const int Kind15 = 251658240;
		
		/// <summary>
		/// Kind16 is 268435456 = 0x10000000 = 2^28. It is the first kind to use bit 28, after
		/// Kind15 (0x0F000000) filled bits 24 to 27.
		/// </summary>
		public const int Kind16 = 268435456;
		
		public const int Kind17 = 285212672;
		
		public const int Kind18 = 301989888;
		
		public const int Kind19 = 318767104;
		
		public const int Kind20 = 335544320;
		
		public const int Kind21 = 352321536;
		
		public const int Kind22 = 369098752;
		
		public const int Kind23 = 385875968;
		
		public const int Kind24 = 402653184;
		
		public const int Kind25 = 419430400;
		
		public const int Kind26 = 436207616;
		
		public const int Kind27 = 452984832;
		
		public const int Kind28 = 469762048;
		
		public const int Kind29 = 486539264;
		
		public const int Kind30 = 503316480;
		
		/// <summary>
		/// Kind31 is 520093696 = 0x1F000000, with bits 24 to 28 all set. ORing it with any of
		/// Kind01 to Kind30 returns Kind31 unchanged.
		/// </summary>
		public const int Kind31 = 520093696;
		
		/// <summary>
		/// Kind32 is 536870912 = 0x20000000 = 2^29. It is the first kind to use bit 29; Kind33 to
		/// Kind47 add lower bits on top of it.
		/// </summary>
		public const int Kind32 = 536870912;
		
		public const int Kind33 = 553648128;
		
		public const int Kind34 = 570425344;
		
		public const int Kind35 = 587202560;
		
		public const int Kind36 = 603979776;
		
		public const int Kind37 = 620756992;
		
		public const int Kind38 = 637534208;
		
		public const int Kind39 = 654311424;
		
		public const int Kind40 = 671088640;
		
		public const int Kind41 = 687865856;
		
		public const int Kind42 = 704643072;
		
		public const int Kind43 = 721420288;
		
		public const int Kind44 = 738197504;
		
		public const int Kind45 = 754974720;
		
		public const int Kind46 = 771751936;
		
		/// <summary>
		/// Kind47 is 47 × 16777216 = 788529152 = 0x2F000000 and the largest value in the class, far
		/// below int.MaxValue (2147483647). This step can go up to 127 × 16777216 = 2130706432; at
		/// 128 × 16777216 the value would reach the sign bit and become negative in an int.
		/// </summary>
		public const int Kind47 = 788529152;
	}
}
