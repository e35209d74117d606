#!/bin/sh
# Writes the blank placeholder art that Resources.Load<Sprite> reads (1x1 transparent PNG, same bytes in each file):
# BG/bg_0..bg_8 (LevelBackroundHandler) and UIIcons/<TileType or TileColor>_1, ICE_1, HIDDEN_1, Crystal0/1, NonCrystal0/1.
cd "$(dirname "$0")/../src/Resources" && mkdir -p BG UIIcons || exit 1
png() { echo iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII= | base64 -d > "$1.png"; }
for i in 0 1 2 3 4 5 6 7 8; do png BG/bg_$i; done
for n in NIL BASIC_ELEMENT CANDY BUBBLE_BOMB_I BUBBLE_BOMB_II HONEYPOT WOOD FLOWER WHIRLPOOL V_LINE_BOMB H_LINE_BOMB BUTTERFLY PAW \
	EMPTY EMPTY_BLOCKER RABBIT COCONUT CRYSTAL GEM_BIG ANGRY_CLOUD MYSTERY_PRESENT CARROT BLANK MOVING_CLOCK LINE_REMOVER_ROW LINE_REMOVER_COL STONE \
	RED GREEN BLUE YELLOW ORANGE PURPLE LIGHTBLUE MAROON NONE ICE HIDDEN; do png UIIcons/${n}_1; done
for i in 0 1; do png UIIcons/Crystal$i; png UIIcons/NonCrystal$i; done
