<?xml version="1.0" encoding="UTF-8"?>
<tileset version="1.10" tiledversion="1.10.2" name="IceTiles" tilewidth="16" tileheight="16" tilecount="16" columns="4">
 <image source="../Platformer Tileset - Pixelart Snow Mountain/Textures/Tiles/IceTiles.png" width="64" height="64"/>
</tileset>
